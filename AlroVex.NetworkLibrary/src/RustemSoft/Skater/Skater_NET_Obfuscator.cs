/*
 * Declares an attribute, usable on classes or an assembly, with one public string field.
 */
using System;

namespace RustemSoft.Skater 
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)] 
	public class Skater_NET_Obfuscator : Attribute
	{
		public string ln;
	}
}
