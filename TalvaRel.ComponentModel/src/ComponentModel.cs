/*
 * Defines a progress event-args type whose constructors turn step counts or percentage bands into
 * one int percentage through Progress.Calculate. It also defines two interfaces that let a
 * component hold a parent Control or Form. SampleComponent implements the Form variant and
 * forwards every ISynchronizeInvoke member to that Form. Parent must therefore be assigned before
 * any of those calls; the designers in the Design namespace assign it when the component is
 * created in a designer.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using TalvaRel.ComponentModel.Design;

namespace TalvaRel.ComponentModel
{
    /// <summary>
    /// Same shape as the framework delegate, but it takes this namespace's
    /// ProgressChangedEventArgs, which hides the framework class of the same name inside this
    /// namespace.
    /// </summary>
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);

    /// <summary>
    /// Every constructor reduces its inputs to one int for the base class; ProgressPercentage and
    /// UserState are read from the base type.
    /// </summary>
    public class ProgressChangedEventArgs : System.ComponentModel.ProgressChangedEventArgs
    {
        /// <summary>
        /// Passes the given percentage through unchanged, with no range check here.
        /// </summary>
        public ProgressChangedEventArgs(int progressPercentage, Object userState = null)
            : base(progressPercentage, userState)
        {
        }

        /// <summary>
        /// currentStep out of totalSteps goes to Progress.Calculate, and its result is cast to int
        /// before it is stored.
        /// </summary>
        public ProgressChangedEventArgs(int currentStep, int totalSteps, Object userState = null)
            : base((int)Progress.Calculate(currentStep, totalSteps), userState)
        {
        }

        /// <summary>
        /// Same as the int overload, for long and then decimal counts.
        /// </summary>
        public ProgressChangedEventArgs(long currentStep, long totalSteps, Object userState = null)
            : base((int)Progress.Calculate(currentStep, totalSteps), userState)
        {
        }

        public ProgressChangedEventArgs(decimal currentStep, decimal totalSteps, Object userState = null)
            : base((int)Progress.Calculate(currentStep, totalSteps), userState)
        {
        }

        /// <summary>
        /// Passes both the overall step pair and the inner step pair to Progress.Calculate, which
        /// yields one combined value.
        /// </summary>
        public ProgressChangedEventArgs(int overallCurrentStep, int overallTotalSteps, int currentStep, int totalSteps, Object userState = null)
            : base((int)Progress.Calculate(overallCurrentStep, overallTotalSteps, currentStep, totalSteps), userState)
        {
        }

        public ProgressChangedEventArgs(long overallCurrentStep, long overallTotalSteps, long currentStep, long totalSteps, Object userState = null)
            : base((int)Progress.Calculate(overallCurrentStep, overallTotalSteps, currentStep, totalSteps), userState)
        {
        }

        /// <summary>
        /// The overall position is given as a band from overallCurrentStepPercentage to
        /// overallNextStepPercentage, and the inner progress as a percentage.
        /// </summary>
        public ProgressChangedEventArgs(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, decimal currentPercentage, Object userState = null)
            : base((int)Progress.Calculate(overallCurrentStepPercentage, overallNextStepPercentage, currentPercentage), userState)
        {
        }

        /// <summary>
        /// Same band form, with the inner progress given as step counts of int, long or decimal
        /// type.
        /// </summary>
        public ProgressChangedEventArgs(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, int currentStep, int totalSteps, Object userState = null)
            : base((int)Progress.Calculate(overallCurrentStepPercentage, overallNextStepPercentage, currentStep, totalSteps), userState)
        {
        }

        public ProgressChangedEventArgs(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, long currentStep, long totalSteps, Object userState = null)
            : base((int)Progress.Calculate(overallCurrentStepPercentage, overallNextStepPercentage, currentStep, totalSteps), userState)
        {
        }

        public ProgressChangedEventArgs(decimal overallCurrentStepPercentage, decimal overallNextStepPercentage, decimal currentStep, decimal totalSteps, Object userState = null)
            : base((int)Progress.Calculate(overallCurrentStepPercentage, overallNextStepPercentage, currentStep, totalSteps), userState)
        {
        }
    }

    /// <summary>
    /// Specifies that a component implementing this interface must be associated with a particular type of control. 
    /// </summary>
    [Designer(typeof(ComponentParentControlPersisterDesigner))]
    public interface iComponentParentControlContainer
    {
        /// <summary>
        /// Assigned by ComponentParentControlPersisterDesigner to the designer's root Control.
        /// </summary>
        Control Parent { get; set; }
    }

    /// <summary>
    /// Specifies that a component implementing this interface must be associated with a particular type of form. 
    /// </summary>
    [Designer(typeof(ComponentParentFormPersisterDesigner))]
    public interface iComponentParentFormContainer
    {
        /// <summary>
        /// Assigned by ComponentParentFormPersisterDesigner to the designer's root Form.
        /// </summary>
        Form Parent { get; set; }
    }

    [Designer(typeof(ComponentParentFormPersisterDesigner))]
    class SampleComponent : Component, ISynchronizeInvoke, iComponentParentFormContainer
    {
        /// <summary>
        /// Null until Parent is set, and every ISynchronizeInvoke member throws while it stays
        /// null.
        /// </summary>
        Form parent = null;

        public SampleComponent()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the given container sites the component and lets the container dispose
        /// it.
        /// </summary>
        public SampleComponent(IContainer container)
            : this()
        {
            // A null container is allowed and only skips that registration.
            if (container != null)
            {
                container.Add(this);
            }
        }

        /// <summary>
        /// The Parent Form corresponding to this control.
        /// </summary>
        [Category("Component"), Description("The Parent Form of the control."), DefaultValue(null), Browsable(false)]
        public Form Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        System.ComponentModel.IContainer components;

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SampleComponent));
        }

        #region ISynchronizeInvoke Methods

        public IAsyncResult BeginInvoke(Delegate method)
        {
            return BeginInvoke(method, null);
        }

        /// <summary>
        /// Marshals the delegate to the parent Form's thread through Control.BeginInvoke and
        /// returns without waiting.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            // Throws an explicit NullReferenceException with a message rather than failing on the
            // dereference.
            if (this.parent == null)
            {
                throw new NullReferenceException("Null Parent Form reference.");
            }

            return this.parent.BeginInvoke(method, args);
        }

        /// <summary>
        /// Needs the IAsyncResult from this component's BeginInvoke; the same Form's EndInvoke
        /// blocks until that call completes and returns its result.
        /// </summary>
        public object EndInvoke(IAsyncResult result)

        {
            if (this.parent == null)
            {
                throw new NullReferenceException("Null Parent Form reference.");
            }

            return this.parent.EndInvoke(result);
        }

        public object Invoke(Delegate method)
        {
            return Invoke(method, null);
        }

        /// <summary>
        /// Runs the delegate synchronously on the Form's thread and returns its result.
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            if (this.parent == null)
            {
                throw new NullReferenceException("Null Parent Form reference.");
            }

            return this.parent.Invoke(method, args);
        }

        /// <summary>
        /// True when the caller is on a thread other than the one owning the Form's handle; even
        /// this read throws if Parent is null.
        /// </summary>
        public bool InvokeRequired
        {
            get
            {
                if (this.parent == null)
                {
                    throw new NullReferenceException("Null Parent Form reference.");
                }

                return this.parent.InvokeRequired;
            }
        }

        #endregion
    }
}
