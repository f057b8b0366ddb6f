using System;

namespace Alrerel.Common
{
    /// <summary>
    /// Corresponds with one language element from a .mcm file, e.g. a node, a remark etc.
    /// </summary>
    public class MCMLanguageElement : IComparable
    {
        protected int id; // id of the language element
        protected string name; // name of the language element
        protected string displayName; // displayname of the language element
        protected ElementType type; // type of the language element
        protected MCMFile mcmFile; // the MCMFile in which this language-element is defined

        public MCMLanguageElement(string name, string displayName, ElementType type, MCMFile mcmFile)
        {
            this.name = name;
            this.displayName = displayName;
            this.type = type;
            this.mcmFile = mcmFile;

            // The public constructor always takes a fresh id and registers this element under it,
            // so every element built this way can be looked up by id through TreeNodeIdManager.
            id = TreeNodeIdManager.NextId;
            TreeNodeIdManager.RegisterLanguageElement(id, this);
        }

        /// <summary>
        /// Reuses the given id and skips registration, so a copy shares the id already registered
        /// for its source element.
        /// </summary>
        internal MCMLanguageElement(string name, string displayName, ElementType type, MCMFile mcmFile, int id)
        {
            this.id = id;
            this.name = name;
            this.displayName = displayName;
            this.type = type;
            this.mcmFile = mcmFile;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public ElementType Type
        {
            get
            {
                return type;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public MCMFile MCMFile
        {
            get
            {
                return mcmFile;
            }
        }

        public string DisplayName
        {
            get
            {
                return displayName;
            }
        }

        /// <summary>
        /// The clone keeps the same id and file reference; only the element object is new, and
        /// nothing is registered again.
        /// </summary>
        public virtual MCMLanguageElement Clone()
        {
            return new MCMLanguageElement(name,displayName, type, mcmFile, id);
        }

        /// <summary>
        /// Orders elements by name only, so two elements with the same name compare as equal. Any
        /// object that is not an element also compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is MCMLanguageElement)
                return name.CompareTo(((MCMLanguageElement)obj).Name);
            else
                return 0;
        }
    }
}
