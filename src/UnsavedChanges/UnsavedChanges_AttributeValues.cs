using System;
using System.Collections.Generic;

namespace Gartetix.GartetixX.Data.UnsavedChanges {
    /// <summary>
    /// Collects pending added, modified and deleted attribute values for one entity. Setting
    /// AttributeValuesChanged to false discards all three lists and their flags.
    /// </summary>
    public class UnsavedChanges_AttributeValues {
        /// <summary>Indicates whether an <see cref="AttributeTypeEnum"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list></remarks>
        private bool _attributeValuesChanged;

        /// <summary>
        /// AttributeType, EntityId and EntityIsProjectType identify the target. They are kept when
        /// the pending changes are reset.
        /// </summary>
        private AttributeValueCollectionType _attributeType;
        private int _entityId;
        private bool _entityIsProjectType;

        /// <summary>Indicates that <see cref="NewAttributeValues"/> <i>see remarks</i> have been changed.</summary>
        /// <remarks>Changing <see cref="NewAttributeValues"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_AddedAttributeValues;

        /// <summary>Indicates that <see cref="ModifiedAttributeValues"/> <i>see remarks</i> have been changed.</summary>
        /// <remarks>Changing <see cref="ModifiedAttributeValues"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_ModifiedAttributeValues;
        private List<AttributeValue> _addedAttributeValues = new List<AttributeValue>();
        /// <summary>
        /// The tuple items follow the AddModifiedAttributeValue parameters: Item1 is the existing
        /// ID, Item2 the value, Item3 the option ID, and Item4 the last-modified public date, which
        /// is null when omitted.
        /// </summary>
        private List<Tuple<int, string, int?, DateTime?>> _modifiedAttributeValues = new List<Tuple<int, string, int?, DateTime?>>();

        /// <summary>Indicates that <see cref="DeletedAttributeValues"/> <i>see remarks</i> have been changed.</summary>
        /// <remarks>Changing <see cref="DeletedAttributeValues"/> will automatically set this to <see langword="true"/>.</remarks>
        public bool ChangeTo_DeletedAttributeValues;

        private List<int> _deletedAttributeValues = new List<int>();

        /// <summary>Indicates whether an <see cref="AttributeTypeEnum"/> has been modified.</summary>
        /// <remarks>Defaults to <see langword="false"/>.
        /// <list>
        ///     <para>Setting to <see langword="false"/> resets any unsaved changes.</para>
        /// </list></remarks>
        public bool AttributeValuesChanged {
            get { return _attributeValuesChanged; }
            set {
                // The lists are replaced with new instances rather than cleared. A list obtained
                // earlier from NewAttributeValues, ModifiedAttributeValues or
                // DeletedAttributeValues keeps its old entries and is no longer tracked here.
                // Setting true leaves the flags and lists as they are.
                if (value == false)
                {// Reset changes.
                    ChangeTo_AddedAttributeValues = false;
                    ChangeTo_ModifiedAttributeValues = false;
                    ChangeTo_DeletedAttributeValues = false;
                    _addedAttributeValues = new List<AttributeValue>();
                    _modifiedAttributeValues = new List<Tuple<int, string, int?, DateTime?>>();
                    _deletedAttributeValues = new List<int>();
                }
                _attributeValuesChanged = value;
            }
        }

        /// <summary>For identifying the type of <see cref="AttributeValue">AttributeValues(s)</see>.<br/></summary>
        public AttributeValueCollectionType AttributeType {
            get { return _attributeType; }
            set { _attributeType = value; }
        }

        /// <summary>For identifying the entity of the <paramref name="EntityIsProjectType">entity type</paramref>, to which the <see cref="AttributeValue">AttributeValues(s)</see> should be linked.</summary>
        /// <remarks>I.e. <see cref="Project"/> or <see cref="Report"/>, but not <see cref="ReportCollection"/>.</remarks>
        public int EntityId {
            get { return _entityId; }
            set { _entityId = value; }
        }

        /// <summary>Indicates whether the entity (of type <see cref="int">Int32</see>) is of a type <see cref="ReportCollection"/> or <see cref="Project"/>.</summary>
        public bool EntityIsProjectType {
            get { return _entityIsProjectType; }
            set { _entityIsProjectType = value; }
        }

        /// <summary>List of <see cref="AttributeValue">AttributeValues</see> that are new and need to be added to the database.</summary>
        public List<AttributeValue> NewAttributeValues {
            // Returns the live list. Adding to it directly sets neither
            // ChangeTo_AddedAttributeValues nor AttributeValuesChanged, so use
            // AddNewAttributeValue.
            get { return _addedAttributeValues; }
        }

        /// <summary>
        /// There is no null or duplicate check, so the same value added twice is queued twice.
        /// </summary>
        public void AddNewAttributeValue(AttributeValue aValue)
        {
            ChangeTo_AddedAttributeValues = true;
            NewAttributeValues.Add(aValue);
            AttributeValuesChanged = true;
        }

        /// <summary>List of modified <see cref="AttributeValue">Attribute value</see> values.</summary>
        /// <remarks>Containts existing database ID (<see cref="int">Int32</see>), value (<see cref="string">String</see>) and option ID (<see cref="Nullable{int}"/>).</remarks>
        public List<Tuple<int,string,int?, DateTime?>> ModifiedAttributeValues {
            get { return _modifiedAttributeValues; }
        }

        /// <remarks>Use when modifying existing <see cref="AttributeValue">Attribute value</see> values.</remarks>
        public void AddModifiedAttributeValue(int aExistingValueId, string aValue, int? aOptionId, DateTime? aLastModifiedPublicDate = null)
        {
            ChangeTo_ModifiedAttributeValues = true;
            // Entries are appended, so modifying one ID twice leaves two tuples in call order.
            ModifiedAttributeValues.Add(new Tuple<int,string, int?, DateTime?>(aExistingValueId, aValue, aOptionId, aLastModifiedPublicDate));
            AttributeValuesChanged = true;
        }

        /// <summary>IDs of <see cref="AttributeValue">AttributeValues</see> that are to be deleted from database.</summary>
        public List<int> DeletedAttributeValues
        {
            get { return _deletedAttributeValues; }
        }

        /// <remarks>Pass the ID of the <see cref="AttributeValue">AttributeValue</see> (from the database) to be deleted.</remarks>
        public void AddDeletedAttributeValue(int aExistingValueId)
        {
            ChangeTo_DeletedAttributeValues = true;
            // Duplicate IDs are kept, and each call appends one entry.
            DeletedAttributeValues.Add(aExistingValueId);
            AttributeValuesChanged = true;
        }
    }
}
