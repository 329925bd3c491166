/*
 * Pairs a port name with a display description; two instances are equal when their names match,
 * and the description is ignored.
 */
using System;

namespace Calvotro.ModuleConfigurator.PortControllers
{
	public class ComPortInfo
	{
		public ComPortInfo(string name, string description)
		{
			Name = name;
			Description = description;
		}

		public string Name { get; }

		public string Description { get; }

		public override bool Equals(object obj)
		{
			if (!(obj is ComPortInfo c)) return false;
			return c.Name.Equals(Name);
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}
}
