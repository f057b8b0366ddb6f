using System.Web;
using System.Collections;

namespace Alrerel.Common {
    /// <summary>
    /// Manages the unique ids that are assigned to the TreeViewNodeCollections that get serialized and saved as xml in the database.  
    /// ObjectIds are required for serialization that can properly match references in the serialized object.
    /// </summary>
    public class TreeNodeIdManager
    {
        /// <summary>
        /// Shared by every request in the application domain. NextId increments before returning,
        /// so the first id issued is 1 and 0 is never handed out.
        /// </summary>
        static int nextId = 0;
        /// <summary>
        /// Synchronized wrapper so concurrent requests can register and read at the same time.
        /// Nothing here ever removes an entry, so entries last as long as the application domain.
        /// </summary>
        static Hashtable elements = Hashtable.Synchronized(new Hashtable());
        private TreeNodeIdManager()
        {
        }

        public static int NextId {
            get  {
                // Atomic increment that returns the new value, so concurrent callers never get the
                // same id.
                return System.Threading.Interlocked.Increment(ref nextId);
            }
        }

		/// <summary>
		/// Add a reference mapping for an element that will be serialized to a tree node
		/// </summary>
		/// <param name="id">The id number that corresponds to this reference</param>
		/// <param name="element">The element to be serialized</param>
        public static void RegisterLanguageElement(int id, MCMLanguageElement element) {
            if(elements == null)
                elements = new Hashtable();
            // Hashtable.Add throws ArgumentException for an id that is already registered, so
            // every id must be unique, as NextId ensures.
            elements.Add(id, element);
        }

		/// <summary>
		/// Retrieve an element given the element id
		/// </summary>
		/// <param name="id">The id number that corresponds to this reference</param>
		/// <returns>The registered element</returns>
        public static MCMLanguageElement GetRegisteredElement(int id) {
            // An unknown id returns null rather than throwing.
            if(elements != null && elements.ContainsKey(id)) {
                MCMLanguageElement element = (MCMLanguageElement)elements[id];

				//Send back a clone so there will be no reference issues with the serialized element
				if(element is MCMDialog)
					return ((MCMDialog)element).Clone();
				else if(element is MCMBusinessVariable)
					return ((MCMBusinessVariable)element).Clone();
				else if(element is MCMPrompt)
					return ((MCMPrompt)element).Clone();
				else
					return element.Clone();
            }
            else
                return null;
        }

		/// <summary>
		/// Updates the registered element of the dialog segment after the params have been populated.
		/// </summary>
		/// <param name="id">The id number that corresponds to this reference</param>
		/// <param name="element">The element to be serialized</param>
        public static void UpdateRegisteredElement(int id, MCMLanguageElement element) {
            // Only replaces an existing entry. An id that was never registered is silently ignored
            // and never added.
            if(elements != null && elements.ContainsKey(id))
                elements[id] = element;
        }
    }
}
