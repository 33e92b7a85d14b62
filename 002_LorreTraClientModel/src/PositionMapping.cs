/*
 * Defines translate requests. BaseClientTranslate pairs a ClientTranslateType with an optional
 * action context, and each subclass fixes the type to one value so callers choose the type by
 * class.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System;

namespace LorreTra.ClientModel
{
    public class BaseClientTranslate : IClientTranslate
    {
        public ClientTranslateType Type { get; }
        public IClientActionContext Context { get; }
        public BaseClientTranslate(ClientTranslateType type, IClientActionContext context) { Type = type; Context = context; }
        /// <summary>
        /// Example: Type Link and a context whose ToString is "ctx" give "Translate Link - ctx"; a
        /// null context drops the suffix.
        /// </summary>
        public override string ToString() { return string.Format("Translate {0}{1}", Type, (Context == null ? "" : string.Format(" - {0}", Context))); }
    }

    public class ClientTranslateSelf : BaseClientTranslate
    {
        public ClientTranslateSelf(IClientActionContext context) : base(ClientTranslateType.Self, context) { }
    }

    public class ClientTranslateOwner : BaseClientTranslate
    {
        public ClientTranslateOwner(IClientActionContext context) : base(ClientTranslateType.Owner, context) { }
    }

    public class ClientTranslateLink : BaseClientTranslate
    {
        public ClientTranslateLink(IClientActionContext context) : base(ClientTranslateType.Link, context) { }
    }

    public class ClientTranslateChild : BaseClientTranslate
    {
        public ClientTranslateChild(IClientActionContext context) : base(ClientTranslateType.Child, context) { }
    }

    public class ClientTranslateAttribute : BaseClientTranslate
    {
        public ClientTranslateAttribute(IClientActionContext context) : base(ClientTranslateType.Attribute, context) { }
    }
}
