namespace Bravilio.Mvvm.Render
{
    /// <summary>
    /// Represents the set of parameters associated with a rendering of a component.
    /// </summary>
    public class ParameterView
    {
        /// <summary>
        /// Called by RenderingComponent.SetParametersAsync before any render check.
        /// </summary>
        public void SetParameterProperties(RenderingComponent renderingComponent)
        {

        }
    }
}
