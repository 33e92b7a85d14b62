using System;
using System.Collections.ObjectModel;
using System.Linq;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// A structured protocol: an ordered list of tests (protocol jumps) that an athlete performs,
    /// with attributes of its own. Athletes take part through AthleteProtocol.
    /// </summary>
    public class Protocol : BindableBase
    {
        private readonly ObservableCollection<Attribute> _attributes = new ObservableCollection<Attribute>();
        private readonly ObservableCollection<ProtocolJump> _protocolJumps = new ObservableCollection<ProtocolJump>();
        private string _name;
        private string _comments = "";
        private bool _isNew;

        public Guid DatabaseId { get; }

        public bool IsNew
        {
            get { return _isNew; }
            internal set { SetProperty(ref _isNew, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        public ReadOnlyObservableCollection<Attribute> Attributes { get; }
        public ReadOnlyObservableCollection<ProtocolJump> ProtocolJumps { get; }

        /// <summary>
        /// A new protocol, not yet saved.
        /// </summary>
        public Protocol() : this(Guid.NewGuid())
        {
            IsNew = true;
        }

        /// <summary>
        /// A saved protocol with its database record id.
        /// </summary>
        public Protocol(Guid databaseId)
        {
            DatabaseId = databaseId;
            Attributes = new ReadOnlyObservableCollection<Attribute>(_attributes);
            ProtocolJumps = new ReadOnlyObservableCollection<ProtocolJump>(_protocolJumps);
        }

        public void AddAttribute(Attribute attribute) => _attributes.Add(attribute);
        public bool RemoveAttribute(Attribute attribute) => _attributes.Remove(attribute);

        public void AddProtocolJump(ProtocolJump protocolJump) => _protocolJumps.Add(protocolJump);
        public bool RemoveProtocolJump(ProtocolJump protocolJump) => _protocolJumps.Remove(protocolJump);

        /// <summary>
        /// Copies the members, attributes and jumps into the copy, keeping the copy's own id.
        /// </summary>
        public Protocol DeepCopyTo(Protocol copy)
        {
            if (copy == null)
                return null;
            copy.Name = Name;
            copy.Comments = Comments;
            copy.IsNew = IsNew;
            copy._attributes.Clear();
            foreach (var attribute in _attributes)
                copy._attributes.Add(attribute.DeepCopy());
            copy._protocolJumps.Clear();
            foreach (var jump in _protocolJumps)
                copy._protocolJumps.Add(jump.DeepCopy());
            return copy;
        }

        public override string ToString() => Name;
    }

    /// <summary>
    /// One test of a protocol: its jump type with comments and attributes.
    /// </summary>
    public class ProtocolJump : BindableBase, IDeepCopyable<ProtocolJump>
    {
        private string _jumpTypeId;
        private string _comments = "";

        public Guid DatabaseId { get; }

        public string JumpTypeId
        {
            get { return _jumpTypeId; }
            set { SetPropertyWithDependants(ref _jumpTypeId, value, nameof(JumpType)); }
        }

        public JumpType JumpType => JumpTypeFactory.CreateJumpType(JumpTypeId);

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        public ObservableCollection<Attribute> Attributes { get; } = new ObservableCollection<Attribute>();

        public ProtocolJump(Guid databaseId, string jumpTypeId)
        {
            DatabaseId = databaseId;
            _jumpTypeId = jumpTypeId;
        }

        public ProtocolJump DeepCopy()
        {
            var copy = new ProtocolJump(DatabaseId, JumpTypeId) { Comments = Comments };
            foreach (var attribute in Attributes)
                copy.Attributes.Add(attribute.DeepCopy());
            return copy;
        }

        public override string ToString() => JumpType?.TypeName ?? JumpTypeId;
    }

    /// <summary>
    /// An editable copy of a protocol: changes are made on the copy and saved from it, leaving
    /// the cached protocol as it was until the save.
    /// </summary>
    public class ProtocolRW
    {
        public Protocol Protocol { get; }

        public ProtocolRW(Protocol protocol)
        {
            if (protocol == null)
                throw new ArgumentNullException(nameof(protocol));
            Protocol = protocol.DeepCopyTo(new Protocol(protocol.DatabaseId));
        }
    }
}
