/*
 * Holds one shared instance of each JumpType subclass in this assembly, apart from five excluded
 * ones, and hands them out by ID, by CLR type or by supported result. The static constructor fills
 * a dictionary keyed by TypeId and a list in registration order before any member runs, and the
 * lookup methods only read those two collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Each JumpType has a unique TypeId; _jumpTypes maps the
// TypeId to the JumpType object

// The std file format has 'ALL' as the JumpType ID for a catch-all
// file.  This doesn't map to any registered jump; CreateJumpType()
// handles this detail centrally

namespace ELTENOR.Model
{
	public static class JumpTypeFactory
	{
		private static readonly Dictionary<string, JumpType> _jumpTypes; 
        public static List<JumpType> JumpTypesList { get; }
		// Static constructor
		static JumpTypeFactory()
		{
			_jumpTypes     = new Dictionary<string, JumpType>();
            JumpTypesList = new List<JumpType>();
            _RegisterAllJumpTypes();
		}


		// Static factory method
		public static JumpType CreateJumpType(string jumpTypeId)
		{
			JumpType theType;
			// Null becomes the empty string because Dictionary.TryGetValue throws on a null key;
			// it then falls through to Unknown. Matching is case-sensitive, so "cmj" also gives
			// Unknown.
			if (!_jumpTypes.TryGetValue(jumpTypeId ?? string.Empty, out theType))
			{
				if (jumpTypeId == "ALL")
				{
					theType = JumpType.All;
				}
				else if (jumpTypeId == "AUTO")
				{
					theType = JumpType.AutoDetect;
				}
				else
				{
					theType = JumpType.Unknown;
				}
			}
			return theType;
		}

		public static JumpType CreateJumpType(Type jumpType)
		{
			// Compares the exact runtime type, so typeof(JumpTypeCMJ) never returns the LCMJ
			// instance, and an unregistered type such as JumpTypeSLDL gives null.
			var jt = _jumpTypes.Values.Where(j => j.GetType() == jumpType).FirstOrDefault();
			return jt;
		}

		public static JumpType CreateJumpType<TJumpType>() where TJumpType : JumpType
		{
			var jt = _jumpTypes.Values.Where(j => j.GetType() == typeof(TJumpType)).FirstOrDefault();
			return jt;
		}

		public static IEnumerable<JumpType> GetResultSupportedJumpTypes(Result result)
		{
			// Deferred LINQ query, so the list is filtered again on each enumeration.
			return JumpTypesList.Where(jt => jt.IsResultSupported(result));
		}

		public static IEnumerable<JumpType> GetResultSupportedJumpTypes(ResultTerm resTerm)
		{
			return JumpTypesList.Where(jt => jt.IsResultTermSupported(resTerm));
		}

    	public static void RegisterJumpType(Type jumpType)
		{
			// Activator needs a public parameterless constructor; for a type that isn't a JumpType
			// the cast gives null and the exception below is thrown.
			JumpType jt = Activator.CreateInstance(jumpType) as JumpType;
			if (jt == null)
			{
				throw new ArgumentException("Type "+jumpType.ToString()+" is not a JumpType-derived class");
			}

			// A repeated TypeId replaces the dictionary entry, while the list still gains another
			// entry.
			_jumpTypes[jt.TypeId] = jt;
            JumpTypesList.Add(jt);
		}

		public static string LookupJumpTypeNameId(string jumpTypeName)
		{
			// Scans in list order and returns the first ID whose resource name equals the input,
			// or null.
			foreach(JumpType jt in JumpTypesList)
				if(jt.TypeName == jumpTypeName)
					return jt.TypeId;

			return null;
		}
		// Static utility methods
		private static void _RegisterAllJumpTypes()
		{
			if(_jumpTypes.Count > 0)
			{
				return; // Already populated
			}

            Type type = typeof(JumpType);
            // IsSubclassOf also matches indirect subclasses, so LCMJ is registered alongside CMJ;
            // GetTypes returns types in no guaranteed order.
            foreach (Type jumpType in type.Assembly.GetTypes().Where(t => t.IsSubclassOf(type)).ToList())
            {
                // The first three are CreateJumpType's fallback results; SLDL and TSB stay out of
                // the list and ID lookups.
                if (   jumpType == typeof(JumpTypeUnknown) 
                    || jumpType == typeof(JumpTypeAll) 
                    || jumpType == typeof(JumpTypeAutoDetect)
                    || jumpType == typeof(JumpTypeSLDL)
                    || jumpType == typeof(JumpTypeTSB)
                )
                {
                    continue;
                }
                RegisterJumpType(jumpType);
            }
		}
	}
}
