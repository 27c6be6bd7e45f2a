/*
 * Hands out the view models. Each is registered once in SimpleIoc.Default, so every locator, the
 * application resource and the one MainWindowViewModel makes, hands out the same instances.
 */
using GalaSoft.MvvmLight.Ioc;

namespace FileClouder.ViewModel
{
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            SimpleIoc.Default.Register<MainWindowViewModel>();
            SimpleIoc.Default.Register<RibbonViewModel>();
            SimpleIoc.Default.Register<CreateSymlinkDialogViewModel>();
            SimpleIoc.Default.Register<ManageConfigurationViewModel>();
        }

        public MainWindowViewModel Main => SimpleIoc.Default.GetInstance<MainWindowViewModel>();

        public RibbonViewModel Ribbon => SimpleIoc.Default.GetInstance<RibbonViewModel>();

        public CreateSymlinkDialogViewModel CreateSymlinkDialog => SimpleIoc.Default.GetInstance<CreateSymlinkDialogViewModel>();

        public ManageConfigurationViewModel ManageConfiguration => SimpleIoc.Default.GetInstance<ManageConfigurationViewModel>();
    }
}
