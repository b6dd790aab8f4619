using System;
using System.Linq;
using Bravilio.Mvvm.ViewModel;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// The main window's view model casts the selected tab to its current action by number
    /// (SelectedTabIndex), so each tab must stand where its action stands.
    /// </summary>
    public class MainWindowTests
    {
        [Fact]
        public void EachTabStandsAtTheNumberOfItsAction()
        {
            string[] actions = Enum.GetNames(typeof(CodeDeviceViewModel.CurrentAction));
            string[] tabs = Enum.GetNames(typeof(TabItems));

            Assert.Equal(actions.Take(tabs.Length).Select(action => action + "Tab"), tabs);
        }
    }
}
