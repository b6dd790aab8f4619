using Bravilio.Mvvm.VMDomain;
using Xunit;

namespace CortexTools3.Tests
{
    public class RelayCommandTests
    {
        [Fact]
        public void TypedCommandHandsOnItsParameterAndAsksThePredicate()
        {
            string received = null;
            var command = new RelayCommand<string>(param => received = param, param => param != "Busy");

            command.Execute("Reboot");

            Assert.Equal("Reboot", received);
            Assert.True(command.CanExecute("Reboot"));
            Assert.False(command.CanExecute("Busy"));
        }

        [Fact]
        public void PlainCommandRunsAndCanAlwaysRunWithoutAPredicate()
        {
            int runs = 0;
            var command = new RelayCommand(() => runs++);
            var guarded = new RelayCommand(() => runs++, () => false);

            command.Execute(null);

            Assert.Equal(1, runs);
            Assert.True(command.CanExecute(null));
            Assert.False(guarded.CanExecute(null));
        }
    }
}
