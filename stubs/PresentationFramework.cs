// Stand-in for WPF's Application (not on Linux): the program's Application with its resources, nothing else.
using System.Collections.Generic;

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// Set by the constructor to the program's Application, as in WPF.
        /// </summary>
        public static Application Current { get; private set; } = null!;

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public Application()
        {
            Current = this;
        }
    }

    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> resources = new Dictionary<object, object>();

        /// <summary>
        /// Null for a missing key, as in WPF.
        /// </summary>
        public object this[object key]
        {
            get => this.resources.TryGetValue(key, out var value) ? value : null!;
            set => this.resources[key] = value;
        }
    }
}
