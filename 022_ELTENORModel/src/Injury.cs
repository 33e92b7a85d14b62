using System;

using ELTENOR.Library;

namespace ELTENOR.Model
{
    /// <summary>
    /// A named kind of injury an athlete can sustain (see AthleteInjury).
    /// </summary>
    public class Injury : BindableBase
    {
        private Guid _id;
        private string _name;

        public Guid Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public override string ToString() => Name;
    }
}
