/*
 * Builds a page for a view model by naming convention: the view model's type name, with
 * "ViewModel" turned into "View", is looked up in BaseView's namespace and assembly. Both
 * ResolvePage overloads find that type, then InitializePage creates the view, reuses or creates
 * the view model, binds them and runs InitializeControls and then Init(args). The three protected
 * virtual methods let a subclass change the lookup and how the view and view model are created.
 */
using PelveTra.Utilities;
using PelveTra.Views;

namespace PelveTra.Framework
{
    public class PageLocator : IPageLocator
    {
        private readonly string BaseViewAssemblyName;

        private const string VIEW_MODEL = "ViewModel";
        private const string VIEW = "View";
        private const string BASE_VIEW = "BaseView";
        private const string TYPE_NOT_EXIST = "TYPE_NOT_EXIST";

        public PageLocator()
        {
            BaseViewAssemblyName = typeof(BaseView).AssemblyQualifiedName;
        }

        public Page ResolvePage(IViewModel viewModel, params object[] args)
        {
            var viewModelType = viewModel.GetType();
            var viewType = FindPageForViewModel(viewModelType);
            return InitializePage(viewType, viewModelType, args, viewModel);
        }

        public Page ResolvePage(Type viewModelType, params object[] args)
        {
            var viewType = FindPageForViewModel(viewModelType);
            return InitializePage(viewType, viewModelType, args);
        }

        protected virtual Type FindPageForViewModel(Type viewModelType)
        {
            // Every "ViewModel" in the name is replaced, e.g. PaymentsViewModel becomes
            // PaymentsView.
            var viewName = viewModelType.Name.Replace(VIEW_MODEL, VIEW);
            // Swapping "BaseView" in BaseView's assembly-qualified name keeps its namespace and
            // assembly, so views placed elsewhere are not found.
            var viewAssemblyName = BaseViewAssemblyName.Replace(BASE_VIEW, viewName);
            // An unknown type throws here, outside InitializePage's catch, so the caller of
            // ResolvePage receives the exception.
            return Type.GetType(viewAssemblyName) ?? throw new ArgumentException(viewAssemblyName + TYPE_NOT_EXIST, string.Empty);
        }

        private BaseView InitializePage(Type viewType, Type viewModelType, object[] args, IViewModel viewModel = null)
        {
            try
            {
                var view = CreateView(viewType);
                // A view model passed in by the caller is used as it is; only the Type overload
                // creates a new one.
                viewModel ??= CreateViewModel(viewModelType);

                // The binding context is in place before InitializeControls and Init run.
                view.BindingContext = viewModel;
                view.InitializeControls();
                viewModel.Init(args);

                return view;
            }
            catch (Exception e)
            {
                // Any failure here, including a view type that is not a BaseView, is logged and
                // yields a null page.
                DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(e, true);
                return null;
            }
        }

        protected virtual BaseView CreateView(Type viewType)
        {
            return Activator.CreateInstance(viewType) as BaseView;
        }

        protected virtual IViewModel CreateViewModel(Type viewModelType)
        {
            return Activator.CreateInstance(viewModelType) as IViewModel;
        }
    }
}
