/*
 * Plain holder pairing an athlete import mapping with a source jump.
 */
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.ImportExport
{
    public class MappingEntry
    {
        public ImportMapping<Athlete> AthleteMapping;

        public Jump SourceJump;

        public MappingEntry()
        {
        }
    }
}
