namespace GarviRo.CustomRenderers.CustomRadioButtonSample.Helper
{
    /// <summary>
    /// Implementation of System.EventArgs as a generic class
    /// </summary>
    /// <typeparam name="T">The type of the EventArgs class</typeparam>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// A generic redirect to the base EventArgs constructor
        /// </summary>
        /// <param name="value">The generically defined value</param>
        public EventArgs(T value)
        {
            // Value is fixed at construction. The private setter keeps any handler from changing
            // what later handlers receive.
            this.Value = value;
        }

        /// <summary>
        /// Expose the Value defined in the constructor
        /// </summary>
        public T Value { get; private set; }
    }
}
