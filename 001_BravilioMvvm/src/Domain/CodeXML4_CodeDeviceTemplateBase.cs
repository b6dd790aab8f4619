/*
 * Gives RazorEngine templates a CodeDevice helper whose Raw method wraps a string in a RawString,
 * so the template writes it out without HTML encoding.
 */
using IBM.Model;
using RazorEngine.Text;

namespace Bravilio.Mvvm.Domain
{
    public class CodeDeviceHelper
    {
        public IEncodedString Raw(string rawString)
        {
            return new RawString(rawString);
        }
    }

    public abstract class CodeDeviceTemplateBase<T> : RazorEngine.Templating.TemplateBase<T>
    {
        public CodeDeviceTemplateBase()
        {
            CodeDevice = new CodeDeviceHelper();
        }

        public CodeDeviceHelper CodeDevice { get; set; }
    }
}
