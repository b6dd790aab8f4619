using System.Text;

namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// A model of one operation of the program, identified by its ID and module.
    /// </summary>
    public interface IModel
    {
        string ID { get; }

        string Module { get; }

        bool CanExecute { get; }

        /// <summary>
        /// The object the operation works on, usually the current reader.
        /// </summary>
        object SubContext { get; set; }

        object OtherSubContext { get; set; }

        void UpdateWithBuilder(StringBuilder updater);
    }
}
