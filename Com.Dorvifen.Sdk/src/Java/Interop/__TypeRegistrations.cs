/*
 * Registers empty package and converter arrays with the type manager, and maps a Java type name to
 * a runtime type.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string[] {  },
					new Converter<string, Type>[] {  });
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string type = TypeManager.LookupTypeMapping (mappings, javaType);
			// An unmapped name returns null without calling Type.GetType.
			return type == null ? null : Type.GetType (type);
		}
	}
}
