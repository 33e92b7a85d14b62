/*
 * Exposes an entity's attribute list, a string form of it and a settable IShowAttributes.
 */
using System;
using System.Collections.Generic;

namespace ELTENOR.Model
{
    public interface IAttributesEntity
    {
        IShowAttributes ShowAttributes { get; set; }
        string AttributesString { get; }
        IList<Attribute> AttributeList { get; }
    }
}
