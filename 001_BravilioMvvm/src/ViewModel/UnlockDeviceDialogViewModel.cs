using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.ViewModel
{
    /// <summary>
    /// Dialog state for unlocking a device with its PIN: the lock dialog, sending the unlock command.
    /// </summary>
    public class UnlockDeviceDialogViewModel : LockDeviceDialogViewModel
    {
        public UnlockDeviceDialogViewModel(CodeDevice device, IDLGService dlgService)
            : base(device, dlgService)
        {
        }

        protected override bool IsLock => false;
    }
}
