/*
 * At design time, stores the designer host's root Form as the component's parent and throws
 * ApplicationException when the root is not a Form.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;

namespace TalvaRel.ComponentModel.Design
{
    public class ComponentParentFormPersisterDesigner : ComponentDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // A root that is a Control but not a Form also gives null here.
            Form form = (GetService(typeof(IDesignerHost)) as IDesignerHost).RootComponent as Form;

            if (form == null)
            {
                throw new ApplicationException("A Form host must be the top-level control.");
            }

            ((Component as iComponentParentFormContainer)).Parent = form;
        }
    }
}
