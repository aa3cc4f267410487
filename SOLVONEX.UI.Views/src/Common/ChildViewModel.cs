/*
 * Base for view models that wrap one child object together with the parent that owns it;
 * subclasses may swap either reference without raising change notifications.
 */
using Prism.Mvvm;

namespace SOLVONEX.UI.Views.Common
{
    public abstract class ChildViewModel<TParent, TChild> : BindableBase
    {
        #region Constructors

        protected ChildViewModel(TParent parent, TChild child)
        {
            Parent = parent;
            Child = child;
        }

        #endregion Constructors

        #region Properties

        public TChild Child { get; protected set; }
        public TParent Parent { get; protected set; }

        #endregion Properties
    }
}
