/*
 * Lets a PropertyGrid show a list of name and value pairs as if they were properties of one
 * object. The grid asks this ICustomTypeDescriptor for its properties and gets one descriptor per
 * CustomProperty, in the order added. Reads and writes through a descriptor go straight to that
 * CustomProperty's Value.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace EaselEmulator
{
    /// <summary>
    /// An object whose properties are made at run time: a PropertyGrid shows each CustomProperty
    /// added to it as a row of its own, in the order added, and edits its value.
    /// </summary>
    public class CustomClass : ICustomTypeDescriptor
    {
        private readonly ArrayList _items = new ArrayList();

        public void Add(CustomProperty property)
        {
            _items.Add(property);
        }

        public CustomProperty[] Items
        {
            // Returns a new array each time, so changing the array does not change the list; the
            // CustomProperty objects themselves are shared.
            get { return (CustomProperty[])_items.ToArray(typeof(CustomProperty)); }
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attribute filter passed in is ignored; every added property gets a descriptor,
            // and hidden ones are left out through IsBrowsable.
            PropertyDescriptor[] descriptors = new PropertyDescriptor[_items.Count];
            for (int i = 0; i < descriptors.Length; i++)
                descriptors[i] = new CustomPropertyDescriptor((CustomProperty)_items[i]);
            return new PropertyDescriptorCollection(descriptors);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(new Attribute[0]);
        }

        /// <summary>
        /// Members other than properties come from the standard TypeDescriptor lookup; passing true
        /// skips this class's own descriptor, so those calls don't come back here.
        /// </summary>
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        /// <summary>
        /// Null, so no row is preselected as the default property.
        /// </summary>
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        /// <summary>
        /// Every descriptor reads from this object, which owns all the values.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        private class CustomPropertyDescriptor : PropertyDescriptor
        {
            private readonly CustomProperty _property;

            public CustomPropertyDescriptor(CustomProperty property)
                : base(property.Name, new Attribute[] { new DescriptionAttribute(property.Description) })
            {
                _property = property;
            }

            public override Type ComponentType { get { return typeof(CustomClass); } }
            public override bool IsReadOnly { get { return _property.ReadOnly; } }
            /// <summary>
            /// The type comes from the current value, so the grid picks its editor from it: 5 is
            /// edited as an Int32, and a null value as object.
            /// </summary>
            public override Type PropertyType { get { return _property.Value == null ? typeof(object) : _property.Value.GetType(); } }
            public override bool IsBrowsable { get { return _property.Visible; } }
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return _property.Value; }
            public override void ResetValue(object component) { }
            /// <summary>
            /// OnValueChanged tells listeners, such as the grid, that the value changed.
            /// </summary>
            public override void SetValue(object component, object value) { _property.Value = value; OnValueChanged(component, EventArgs.Empty); }
            /// <summary>
            /// False for every value, so the grid never marks a value as changed from a default.
            /// </summary>
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }

    /// <summary>
    /// One property of a CustomClass: its name, value, description, and whether it can be edited
    /// and is shown.
    /// </summary>
    public class CustomProperty
    {
        public CustomProperty(string name, object value, string description, bool readOnly, bool visible)
        {
            Name = name;
            Value = value;
            Description = description;
            ReadOnly = readOnly;
            Visible = visible;
        }

        public string Name { get; private set; }
        public object Value { get; set; }
        public string Description { get; private set; }
        public bool ReadOnly { get; private set; }
        public bool Visible { get; private set; }
    }
}
