/*
 * Checks whether a string is a valid C# identifier by asking a CodeDom C# provider.
 */
using System.CodeDom.Compiler;

namespace PRIDERIO.Connectors.Modules
{
    public static class StaticMethod
    {
		public static bool IsValidVariableName(string variableName)
		{
			return CodeDomProvider.CreateProvider("C#").IsValidIdentifier(variableName);
		}
	}
}
