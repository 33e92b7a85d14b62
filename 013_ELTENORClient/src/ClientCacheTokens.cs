/*
 * Wraps a Tokens record with two flags, saveable and checked out, for use by the client cache.
 * Both flags read false while no Tokens is set, whatever is stored in them. DeepCopyTo copies the
 * raw flags and a data copy of the Tokens into another instance, and DeepCopy does the same into a
 * new one.
 */
using ELTENOR.Model;
using ELTENOR.Library;


namespace ELTENOR.Client
{
    internal class ClientCacheTokens : IDeepCopyable<ClientCacheTokens>
    {
        //  Fields..................................................

        private bool _isSaveable = true;
        private bool _isChecked;


        //  Properties..............................................

        public bool IsSaveable
        {
            // Saveable defaults to true but only takes effect once Tokens exists.
            get => (Tokens != null && _isSaveable);
            set
            {
                if (value == _isSaveable) return;
                _isSaveable = value;
            }
        }

        public bool IsChecked {
            get => (Tokens != null && _isChecked);
            set
            {
                _isChecked = value;
            }
        }

        public Tokens Tokens { get; set; }

        public TokenHolder Holder
        {
            set
            {
                // Setting a holder creates an empty Tokens on demand, so from then on IsSaveable
                // and IsChecked report their stored flags.
                if(Tokens == null)
                {
                    Tokens = new Tokens();
                }
                Tokens.Holder = value;
            }

            get => Tokens?.Holder;
        }

        public bool IsValid => (Tokens != null && Tokens.IsValid);

        public EntityId EntityId => Tokens?.EntityId;

        public string Name => Tokens?.Name;


        //  Methods.................................................

        public ClientCacheTokens DeepCopyTo(ClientCacheTokens copy)
        {
            if (copy == null) return null;
            // The backing fields, not the properties, are copied, so the flags carry into the copy
            // even when Tokens is null.
            copy.IsSaveable = _isSaveable;
            copy.IsChecked = _isChecked;
            // Only the Data part of the record is copied; a null Tokens stays null.
            copy.Tokens = Tokens?.CopyRecord(EntityPart.Data);
            return copy;
        }

        public ClientCacheTokens DeepCopy()
        {
            return DeepCopyTo(new ClientCacheTokens());
        }


        public override string ToString()
        {
            return (Tokens?.ToString() ?? "<NULL Tokens>") +
                    (IsChecked ? " - Checked Out" : " - Not Checked Out") +
                    (IsSaveable ? "" : " - Not Saveable");
        }
    }
}
