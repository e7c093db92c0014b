namespace FenleRo.Rin.ContentBrowserDataModel
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// A represents a single element in the state.  This could be a dictionary, list, string, double, bool, or null.
    /// </summary>
    public class ESDataObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Defines the object value
        /// </summary>
        private object value;

        /// <summary>
        /// Defines the PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called to tell the system the property changed.
        /// </summary>
        /// <param name="propName">being raised</param>
        private void OnRaisePropertyChanged(string propName)
        {
            // The handler is copied to a local so a subscriber removed between the check and the
            // call cannot cause a null call.
            PropertyChangedEventHandler listener = this.PropertyChanged;
            if (listener != null)
            {
                listener(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Initializes a new instance of the ESDataObject class.
        /// </summary>
        public ESDataObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ESDataObject class.
        /// </summary>
        /// <param name="value">Initial value of the element</param>
        public ESDataObject(object value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the Value for ESDataObject
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }

            set
            {
                // Only these types are accepted, so the typed getters below cover every possible
                // value; float or long is rejected.
                if (value == null || value is bool || value is int || value is double || value is string || value is ESDataList || value is ESDataDictionary)
                {
                    this.value = value;
                    // The event fires on every set, even when the new value equals the old one.
                    this.OnRaisePropertyChanged("Value");
                }
                else
                {
                    throw new ArgumentException("Value must be null, bool, int, double, string, StateList, or StateDictionary.");
                }
            }
        }

        /// <summary>
        /// Gets the type of the element.
        /// </summary>
        public Type ValueType
        {
            get { return this.value == null ? null : this.value.GetType(); }
        }

        /// <summary>
        /// Gets the type of the element formatted as a string.
        /// </summary>
        public string ValueTypeString
        {
            // Strips the namespace, so System.Int32 shows as "Int32"; for ESDataList it removes
            // nothing because of its own namespace.
            get { return this.value == null ? null : this.value.GetType().ToString().Replace("System.", string.Empty); }
        }

        /// <summary>
        /// Gets the element as a boolean if possible or throws InvalidCastException otherwise.
        /// </summary>
        public bool BooleanValue
        {
            get
            {
                if (this.value is bool)
                {
                    return (bool)this.value;
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
        }

        /// <summary>
        /// Gets the element as a int if possible or throws InvalidCastException otherwise.
        /// </summary>
        public int IntegerValue
        {
            get
            {
                if (this.value is int)
                {
                    return (int)this.value;
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
        }

        /// <summary>
        /// Gets the element as a double if possible or throws InvalidCastException otherwise.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                if (this.value is double)
                {
                    return (double)this.value;
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
        }

        /// <summary>
        /// Gets the element as a string if possible or returns null.
        /// </summary>
        public string StringValue
        {
            // Unlike the other typed getters, this returns null instead of throwing when the value
            // is not a string.
            get { return this.value as string; }
        }

        /// <summary>
        /// Gets the element as a StateList if possible or throws InvalidCastExceptio otherwise.
        /// </summary>
        public ESDataList ListValue
        {
            get
            {
                if (this.value is ESDataList)
                {
                    return (ESDataList)this.value;
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
        }

        /// <summary>
        /// Gets the element as a StateDictionary if possible or throws InvalidCastException otherwise.
        /// </summary>
        public ESDataDictionary DictionaryValue
        {
            get
            {
                if (this.value is ESDataDictionary)
                {
                    return (ESDataDictionary)this.value;
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
        }

        /// <summary>
        /// The Try function to get Double Value
        /// </summary>
        /// <param name="value">return value</param>
        /// <returns>True if the element is a double</returns>
        public bool TryGetDoubleValue(out double value)
        {
            if (this.value is double)
            {
                value = (double)this.value;
                return true;
            }
            else
            {
                // NaN marks failure as the out value, so a caller ignoring the return value does
                // not read a real number.
                value = double.NaN;
                return false;
            }
        }

        /// <summary>
        /// Type convert function
        /// </summary>
        /// <param name="value">return value</param>
        /// <returns>True if the element is an int</returns>
        public bool TryGetIntValue(out int value)
        {
            if (this.value is int)
            {
                value = (int)this.value;
                return true;
            }
            else
            {
                value = 0;
                return false;
            }
        }

        /// <summary>
        /// The tyep convert function
        /// </summary>
        /// <param name="value">return value</param>
        /// <returns>True if the element is a bool</returns>
        public bool TryGetBoolValue(out bool value)
        {
            if (this.value is bool)
            {
                value = (bool)this.value;
                return true;
            }
            else
            {
                value = false;
                return false;
            }
        }

        /// <summary>
        /// The tyep to get dictionary value
        /// </summary>
        /// <param name="value">return value</param>
        /// <returns>True if the element is a dictionary</returns>
        public bool TryGetDictionaryValue(out ESDataDictionary value)
        {
            // The out value must be assigned before the try so it is null when the cast fails.
            value = null;
            try
            {
                value = this.DictionaryValue;
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>
        /// To get List Array
        /// </summary>
        /// <param name="value">return value</param>
        /// <returns>True or false</returns>
        public bool TryGetListValue(out ESDataList value)
        {
            value = null;
            try
            {
                value = this.ListValue;
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }
    }
}
