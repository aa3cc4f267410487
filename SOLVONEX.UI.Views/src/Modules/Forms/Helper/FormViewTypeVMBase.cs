/*
 * Base for form-type view models that keep a link to their owning FormsViewVM. Subclasses do their
 * setup in Initialize, which runs inside this constructor.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Modules.Forms.Helper
{
    public abstract class FormViewTypeVMBase : BindableBase
    {
        public abstract void OnSelected();
        protected abstract void Initialize();

        public FormViewTypeVMBase(FormsViewVM parent)
        {
            Parent = parent;
            // This runs before the derived constructor body, so only Parent and field initializers
            // are ready at this point.
            Initialize();
        }

        public bool IsSelected { get; set; }
        public FormsViewVM Parent { get; private set; }
    }
}
