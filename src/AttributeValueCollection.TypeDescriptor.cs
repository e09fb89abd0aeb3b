/*
 * Wraps a sorted copy of one entity's attribute values and exposes each value as a separate
 * property through ICustomTypeDescriptor. Code that reads properties via TypeDescriptor then sees
 * one property per list item instead of the list's own members. The typed constructors copy the
 * entity's value collection, record the kind of entity, put the entity id in IDs and sort the
 * items. GetProperties builds one AttributeValueCollectionPropertyDescriptor per index. Each
 * descriptor reads its item from this shared list by position, so the order set by the sort
 * becomes the property order.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Gartetix.GartetixX.Data;

public class AttributeValueCollection : List<AttributeValue>, ICustomTypeDescriptor
{
    /// <summary>
    /// Kind of entity the values came from; it keeps the enum's default when the list passed in is
    /// null or the parameterless constructor is used.
    /// </summary>
    public AttributeValueCollectionType IsType;
    /// <summary>
    /// The constructors that take a list put the single given id here; the set stays null when that
    /// list is null.
    /// </summary>
    public HashSet<int> IDs;
    /// <summary>
    /// Zero unless a projectID is passed, except in the project overload, which uses the project's
    /// own id.
    /// </summary>
    public int ProjectID;

    /// <summary>
    /// When list is null nothing is set, so the collection is empty, IDs stays null, and IsType and
    /// ProjectID keep their defaults. The typed overloads below repeat these steps for other value
    /// kinds.
    /// </summary>
    public AttributeValueCollection(ICollection<MarkerAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Marker;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            // Sorting after AddRange fixes the index each property descriptor later reads from.
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<EmployeeAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Employee;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<CompanyAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Company;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }


    public AttributeValueCollection(ICollection<ImageAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Image;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<ImageCollectionAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.ImageCollection;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<ReportCollectionAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.ReportCollection;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<ReportAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Report;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<ReportItemAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.ReportItem;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<TaskItemAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.TaskItem;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<FolderAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Folder;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    /// <summary>
    /// Here the id is the project itself, so it fills both IDs and ProjectID, and there is no
    /// separate projectID parameter.
    /// </summary>
    public AttributeValueCollection(ICollection<ProjectAttributeValue> list, int id)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Project;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = id;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<PlanAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Plan;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }
    public AttributeValueCollection(ICollection<PlanCollectionAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.PlanCollection;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());

        }
    }

    public AttributeValueCollection(ICollection<QRCodeAttributeValue> list, int id, int projectID = 0)
    {
        if (list != null)
        {
            AddRange(list);
            IsType = AttributeValueCollectionType.Plan;
            IDs = new HashSet<int>();
            IDs.Add(id);
            ProjectID = projectID;
            Sort(new AttributeValueComparerByAttributeName());
        }
    }
    
    
    /// <summary>
    /// Empty collection with an empty IDs set, so ids can be added afterwards without creating the
    /// set first.
    /// </summary>
    public AttributeValueCollection()
    {
        IDs = new HashSet<int>();
    }

    // These methods are all just taken from the simple wrapper example, really anything can be returned as-is or null
    public string? GetClassName()
    {
        return TypeDescriptor.GetClassName(this, true);
    }
    public AttributeCollection? GetAttributes()
    {
        return TypeDescriptor.GetAttributes(this, true);
    }
    public string? GetComponentName()
    {
        return TypeDescriptor.GetComponentName(this, true);
    }
    public TypeConverter? GetConverter()
    {
        return TypeDescriptor.GetConverter(this, true);
    }
    public EventDescriptor? GetDefaultEvent()
    {
        return TypeDescriptor.GetDefaultEvent(this, true);
    }
    public PropertyDescriptor? GetDefaultProperty()
    {
        return TypeDescriptor.GetDefaultProperty(this, true);
    }
    public object? GetEditor(Type? editorBaseType)
    {
        return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }
    public EventDescriptorCollection? GetEvents(System.Attribute[] attributes)
    {
        return TypeDescriptor.GetEvents(this, attributes, true);
    }
    public EventDescriptorCollection? GetEvents()
    {
        return TypeDescriptor.GetEvents(this, true);
    }
    /// <summary>
    /// Every descriptor reads its value from this collection, so the collection is reported as the
    /// owner.
    /// </summary>
    public object? GetPropertyOwner(PropertyDescriptor? pd)
    {
        return this;
    }
    /// <summary>
    /// The attribute filter is not applied; this returns the same descriptor set as the
    /// parameterless overload.
    /// </summary>
    public PropertyDescriptorCollection? GetProperties(System.Attribute[] attributes)
    {
        return GetProperties();
    }

    /// <summary>Called to get the properties of this type. Returns one property descriptor per attribute value in the collection.</summary>
    public PropertyDescriptorCollection GetProperties()
    {
        // Built fresh on each call. For three values the result holds descriptors named #0, #1 and
        // #2, each bound to this list and its index; an empty collection gives an empty set.
        var newprop = new PropertyDescriptorCollection(null);
        for (var i = 0; i < Count; i++)
        {
            var pd = new AttributeValueCollectionPropertyDescriptor(this, i);
            newprop.Add(pd);
        }
        return newprop;
    }
    /// <summary>
    /// Distinct attribute ids of the contained values. For example, values with AttributeID 3, 5
    /// and 3 give {3, 5}; an empty collection gives an empty set.
    /// </summary>
    public HashSet<int> GetAttributeIDList()
    {
        return new HashSet<int>(this.Select(a => a.AttributeID).Distinct());
    }
}


/// <summary>
/// Describes the value at one fixed position in an AttributeValueCollection as a property named "#"
/// plus that position. The index is captured at creation, so after the list is reordered the
/// descriptor reads whatever item now sits there, and an index past the end throws from the list
/// indexer.
/// </summary>
public class AttributeValueCollectionPropertyDescriptor : PropertyDescriptor
{
    private readonly AttributeValueCollection collection;
    private readonly int index = -1;

    /// <summary>
    /// The base name is built the same way as Name, so both report "#2" for index 2; no attributes
    /// are passed to the base.
    /// </summary>
    public AttributeValueCollectionPropertyDescriptor(AttributeValueCollection coll, int idx) :
      base("#" + idx.ToString(), null)
    {
        collection = coll;
        index = idx;
    }

    /// <summary>
    /// A new empty set on each call, so no metadata attributes apply to these properties.
    /// </summary>
    public override AttributeCollection Attributes
    {
        get { return new AttributeCollection(null); }
    }

    public override bool CanResetValue(object component)
    {
        return true;
    }

    public override Type ComponentType
    {
        get { return collection.GetType(); }
    }

    /// <summary>
    /// Shows the attribute's AttributeComplete text, or null when the value has no Attribute
    /// loaded.
    /// </summary>
    public override string? DisplayName
    {
        get
        {
            var atvItem = collection[index];
            if (atvItem.Attribute != null)
                return atvItem.Attribute.AttributeComplete;
            return null;
        }
    }

    /// <summary>
    /// Localized text for the resource key DescriptChangeValueAttribute, then a space and the
    /// attribute text; a null Attribute leaves only the prefix and the space.
    /// </summary>
    public override string Description
    {
        get
        {
            var atvItem = collection[index];
            return Localization.ProLocalization.resMan.GetString("DescriptChangeValueAttribute") + " " + atvItem.Attribute?.AttributeComplete;
        }
    }

    /// <summary>
    /// Ignores component and returns the attribute value object itself, not a scalar drawn from it.
    /// </summary>
    public override object GetValue(object? component)
    {
        return collection[index];
    }

    public override bool IsReadOnly
    {
        get { return false; }
    }

    public override string Name
    {
        get { return "#" + index.ToString(); }
    }

    /// <summary>
    /// The runtime type of the item, such as MarkerAttributeValue. The property's type converter is
    /// looked up from this class, which is where the AttributeValueConverter attribute on the value
    /// classes takes effect.
    /// </summary>
    public override Type PropertyType
    {
        get { return collection[index].GetType(); }
    }

    public override void ResetValue(object? component)
    {
    }

    public override bool ShouldSerializeValue(object component)
    {
        return true;
    }

    public override void SetValue(object? component, object? value)
    {
    }
}
