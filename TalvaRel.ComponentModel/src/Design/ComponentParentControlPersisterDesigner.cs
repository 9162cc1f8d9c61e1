/*
 * At design time, finds the designer host's root component and stores it as the Control parent of
 * the component being designed. An ApplicationException is thrown when the root is not a Control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace TalvaRel.ComponentModel.Design
{
    public class ComponentParentControlPersisterDesigner : ComponentDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            
            Control rootControl;
            // Only the IDesignerHost service is used here.
            IDesignerHost host = GetService(typeof(IDesignerHost)) as IDesignerHost;

            if (host.RootComponent is Control)
            {
                rootControl = (host.RootComponent as Control);
            }
            else
            {
                rootControl = (host.RootComponent as UserControl);
            }


            // Reached whenever the root component is not a Control.
            if (rootControl == null)
            {
                throw new ApplicationException("A " + typeof(System.Windows.Forms.Control).ToString() + " host must be the top-level control, not a " + host.RootComponent.GetType().ToString() + ".");
            }

            ((Component as iComponentParentControlContainer)).Parent = rootControl;
        }
    }
}
