/*
 * Holds one sort key: a property name and an ascending or descending direction, both fixed at
 * construction by the private setters, with a copy available through ICloneable.
 */
using System;
using System.ComponentModel;

namespace Obrotro.Console.Common
{
    public sealed class SortCriteria : ICloneable
    {
        private string property;
        private ListSortDirection direction;

        public SortCriteria(string property, ListSortDirection direction)
        {
            this.Property = property;
            this.SortDirection = direction;
        }

        public string Property
        {
            get { return this.property; }
            private set { this.property = value; }
        }

        public ListSortDirection SortDirection
        {
            get { return this.direction; }
            private set { this.direction = value; }
        }

        public object Clone()
        {
            // The shallow copy shares the property string, but neither value can change after
            // construction.
            return this.MemberwiseClone();
        }
    }
}
