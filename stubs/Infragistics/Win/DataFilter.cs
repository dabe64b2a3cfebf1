// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win): editor data filters and value lists.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win
{
    /// <summary>Converts an editor's value to the text shown and the text typed back to a value.</summary>
    public interface IEditorDataFilter
    {
        object Convert(EditorDataFilterConvertArgs conversionArgs);
    }

    public class EditorDataFilterConvertArgs
    {
        internal EditorDataFilterConvertArgs(ConversionDirection direction, object value, Type destinationType, object context)
        {
            Direction = direction;
            Value = value;
            DestinationType = destinationType;
            Context = context;
            IsValid = true;
        }

        public ConversionDirection Direction { get; private set; }
        public object Value { get; private set; }
        public Type DestinationType { get; private set; }
        /// <summary>The object being edited, such as a grid cell.</summary>
        public object Context { get; private set; }
        public bool Handled { get; set; }
        public bool IsValid { get; set; }

        /// <summary>Runs <paramref name="filter"/>; <paramref name="converted"/> is its result when it handled the value.</summary>
        internal static bool Apply(IEditorDataFilter filter, ConversionDirection direction, object value, Type destinationType, object context, out object converted)
        {
            converted = value;
            if (filter == null) return false;
            EditorDataFilterConvertArgs args = new EditorDataFilterConvertArgs(direction, value, destinationType, context);
            object result = filter.Convert(args);
            if (!args.Handled || !args.IsValid) return false;
            converted = result;
            return true;
        }
    }

    /// <summary>The editor of a column's or control's values; its data filter converts them for display.</summary>
    public class EmbeddableEditorBase
    {
        public IEditorDataFilter DataFilter { get; set; }

        internal event EventHandler ExitingEditMode;

        /// <summary>Ends editing; with <paramref name="applyChanges"/> what was typed becomes the value.</summary>
        public bool ExitEditMode(bool forceExit, bool applyChanges)
        {
            if (applyChanges) ExitingEditMode?.Invoke(this, EventArgs.Empty);
            return true;
        }
    }

    public class ValueListItem
    {
        internal ValueListItem(object dataValue, string displayText)
        {
            DataValue = dataValue;
            DisplayText = displayText;
        }

        internal object DataValue { get; set; }
        internal string DisplayText { get; set; }

        public override string ToString()
        {
            return DisplayText ?? (DataValue == null ? string.Empty : DataValue.ToString());
        }
    }

    public class ValueListItemsCollection : IEnumerable<ValueListItem>
    {
        private readonly List<ValueListItem> mItems = new List<ValueListItem>();

        internal ValueListItemsCollection() { }

        internal int Count { get { return mItems.Count; } }

        internal ValueListItem this[int index] { get { return mItems[index]; } }

        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText);
            mItems.Add(item);
            return item;
        }

        public IEnumerator<ValueListItem> GetEnumerator() { return mItems.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return mItems.GetEnumerator(); }
    }

    /// <summary>Pairs of data value and display text that a cell or editor offers in its drop down.</summary>
    public class ValueList
    {
        private readonly ValueListItemsCollection mItems = new ValueListItemsCollection();

        public ValueList() { }

        public ValueListItemsCollection ValueListItems { get { return mItems; } }

        /// <summary>The item whose data value equals <paramref name="value"/>, or null.</summary>
        internal ValueListItem Find(object value)
        {
            foreach (ValueListItem item in mItems)
            {
                if (Equals(item.DataValue, value) || (item.DataValue != null && value != null && item.DataValue.ToString() == value.ToString()))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
