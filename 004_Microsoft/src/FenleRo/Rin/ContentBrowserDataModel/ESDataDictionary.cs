namespace FenleRo.Rin.ContentBrowserDataModel
{
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Note: until WP7 supports INotifyDictionaryChanged, this object cannot be databound directly without serious perf attrocities.
    /// </summary>
    public class ESDataDictionary : Dictionary<string, ESDataObject>, INotifyPropertyChanged
    {
        /// <summary>
        /// Defines the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called to report a property changed
        /// </summary>
        /// <param name="propName">being raised</param>
        private void OnRaisePropertyChanged(string propName)
        {
            PropertyChangedEventHandler listener = this.PropertyChanged;
            if (listener != null)
            {
                listener(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Initializes a new instance of the ESDataDictionary class.
        /// </summary>
        public ESDataDictionary()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ESDataDictionary class.
        /// </summary>
        /// <param name="capacity">Initial capacity of the dictionary</param>
        public ESDataDictionary(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Gets or sets the ESDataObject value stored under a key;
        /// returns null for an unknown key
        /// </summary>
        /// <param name="key">Key of the value</param>
        /// <returns>Value of ESDataObject</returns>
        public new ESDataObject this[string key]
        {
            get
            {
                // An unknown key returns null instead of throwing KeyNotFoundException as the base
                // indexer does.
                if (this.ContainsKey(key))
                {
                    ESDataObject value = null;
                    this.TryGetValue(key, out value);
                    return value;
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // Remove then Add replaces the value so that every set goes through this method
                // and raises the change event named by the key.
                if (this.ContainsKey(key))
                {
                    this.Remove(key);
                }

                this.Add(key, value);
                this.OnRaisePropertyChanged(key);
            }
        }

        /// <summary>
        /// Merge the entries of a certain ESDataDictionary into this one
        /// </summary>
        /// <param name="dictionary">target ESDataDictionary</param>
        public void MergeDictionary(ESDataDictionary dictionary)
        {
            // Keys of the other dictionary overwrite existing entries, which raises the change
            // event; new keys go through Add and raise no event.
            foreach (var item in dictionary)
            {
                if (this.ContainsKey(item.Key))
                {
                    // The ESDataObject instances are shared, not copied, between both
                    // dictionaries.
                    this[item.Key] = item.Value;
                }
                else
                {
                    this.Add(item.Key, item.Value);
                }
            }
        }
    }
}
