using System.ComponentModel;
using System.Linq.Expressions;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Base object using a <see cref="PropertyBag"/> to store properties and with 
    /// support for INotifyPropertyChanged so changes in the wrapped <see cref="PropertyBag"/>
    /// are detected and published as occuring through this object.
    /// </summary>
    public abstract class ObjectWithPropertyBag : INotifyPropertyChanged
    {
        private PropertyBag _propertyBag;

        protected ObjectWithPropertyBag()
        {
            _propertyBag = new PropertyBag();
            // Changes raised by the bag are re-raised with this object as sender.
            _propertyBag.PropertyChanged += PropertyBagPropertyChanged;
        }

        protected ObjectWithPropertyBag CloneObjectWithPropertyBag()
        {
            // MemberwiseClone copies the event delegate and the shared bag reference, so both must
            // be replaced before the clone is used.
            var clone = (ObjectWithPropertyBag) MemberwiseClone();
            // Clearing the event stops the original's subscribers from hearing the clone's
            // changes.
            clone.PropertyChanged = null;
            clone.ClonePropertyBag();
            return clone;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<System.Func<T>> property)
        {
            var propertyName = ReflectionUtilities.GetPropertyName(property);
            OnPropertyChanged(propertyName);
        }

        private void PropertyBagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void ClonePropertyBag()
        {
            // Unhooking before the swap keeps the old bag, still owned by the original, from
            // raising events through the clone.
            _propertyBag.PropertyChanged -= PropertyBagPropertyChanged;
            var oldPropertyBag = _propertyBag;
            _propertyBag = new PropertyBag();
            _propertyBag.Duplicate(oldPropertyBag); // copy values from the old property bag
            _propertyBag.PropertyChanged += PropertyBagPropertyChanged;
        }

        protected PropertyBag PropertyBag { get { return _propertyBag; } }
    }
}
