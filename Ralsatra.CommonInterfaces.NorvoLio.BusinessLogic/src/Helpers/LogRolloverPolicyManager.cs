using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers
{
    /// <summary>
    /// The log rollover policy in force (null until one is stored).
    /// </summary>
    public static class LogRolloverPolicyManager
    {
        private static volatile LogRolloverPolicyViewModel _viewModel;

        public static LogRolloverPolicyViewModel GetViewModel()
        {
            return _viewModel;
        }

        public static void Set(LogRolloverPolicyViewModel viewModel)
        {
            _viewModel = viewModel;
        }
    }
}
