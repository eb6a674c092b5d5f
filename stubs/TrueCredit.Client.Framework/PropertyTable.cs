// Plain stand-in for the host framework's parameter table: named, typed parameter items in
// categories, their SCPI string (name=value,...) and the reader of that string.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TrueCredit.Client.Framework
{
    public enum PropertyItemType
    {
        EditBox,
        CheckBox,
    }

    [Serializable]
    public class PropertyItem
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string Description { get; set; }
        public PropertyItemType Type { get; set; }
        public string ValueTypeName { get; set; }
        public string Category { get; set; }
        public bool Readonly { get; set; }
        public bool Visible { get; set; } = true;
    }

    [Serializable]
    public class PropertyItemBoolean : PropertyItem
    {
        public PropertyItemBoolean(string name, string displayName, string category, string description, bool defaultValue)
        {
            Name = name;
            Description = displayName + "：" + description;
            Category = category;
            Value = defaultValue;
            Type = PropertyItemType.CheckBox;
            ValueTypeName = "Boolean";
        }
    }

    public class PropertyItemValueChangedEventArgs : EventArgs
    {
        public PropertyItemValueChangedEventArgs(string itemName)
        {
            ItemName = itemName;
        }

        public string ItemName { get; private set; }
    }

    public class PropertyTable
    {
        private readonly List<PropertyItem> _items = new List<PropertyItem>();

        public event EventHandler<PropertyItemValueChangedEventArgs> PropertyItemValueChanged;

        public IEnumerable<PropertyItem> Items
        {
            get { return _items; }
        }

        public object Tag { get; set; }

        public void AddItem(PropertyItem item)
        {
            _items.Add(item);
        }

        public PropertyItem GetItemByName(string name)
        {
            return _items.Find(i => i.Name == name);
        }

        public bool Contains(string name)
        {
            return GetItemByName(name) != null;
        }

        public void DeleteItem(string name, string category)
        {
            _items.RemoveAll(i => i.Name == name && i.Category == category);
        }

        public object GetValue(string name)
        {
            return GetItemByName(name).Value;
        }

        public T GetValue<T>(string name)
        {
            return (T)Convert.ChangeType(GetValue(name), typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>Sets the value of the named item, if the table has it, and tells the listeners.</summary>
        public void SetValue(string name, object value)
        {
            PropertyItem item = GetItemByName(name);
            if (item == null)
            {
                return;
            }
            item.Value = value;
            PropertyItemValueChanged?.Invoke(this, new PropertyItemValueChangedEventArgs(name));
        }

        /// <summary>The items of a category as name=value pairs joined by commas.</summary>
        public string MakeScpiString(string category)
        {
            return string.Join(",", _items.Where(i => i.Category == category)
                .Select(i => i.Name + "=" + Convert.ToString(i.Value, CultureInfo.InvariantCulture)));
        }

        /// <summary>Sets the named items read-only, or all items when names is null.</summary>
        public void SetItemsReadonly(string[] names, bool readOnly)
        {
            foreach (PropertyItem item in _items.Where(i => names == null || names.Contains(i.Name)))
            {
                item.Readonly = readOnly;
            }
        }

        public void SetCategoryReadonly(string category, bool readOnly)
        {
            SetItemsReadonly(_items.Where(i => i.Category == category).Select(i => i.Name).ToArray(), readOnly);
        }

        public void SetCategoryVisible(string category, bool visible)
        {
            foreach (PropertyItem item in _items.Where(i => i.Category == category))
            {
                item.Visible = visible;
            }
        }
    }

    /// <summary>Reads the name=value pairs of a string that MakeScpiString wrote.</summary>
    public class KeyValueString
    {
        public KeyValueString(string text)
        {
            Items = new List<KeyValuePair<string, string>>();
            foreach (string pair in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    Items.Add(new KeyValuePair<string, string>(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1).Trim()));
                }
            }
        }

        public List<KeyValuePair<string, string>> Items { get; private set; }
    }
}
