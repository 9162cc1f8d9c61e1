using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace TalvaRel {
	/// <summary>
	/// The attributes (product, company, version) of a program's assembly.
	/// </summary>
	public class AssemblyAttributes : IDisposable {
		#region properties
		public Assembly Assembly {
			get {
				return (assembly);
			}
		}

		public Version Version {
			get {
				return (assembly.GetName().Version);
			}
		}

		public string ProductName {
			get {
				AssemblyProductAttribute[] attributes = (AssemblyProductAttribute[])assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
				return (attributes.Length > 0 ? attributes[0].Product : assembly.GetName().Name);
			}
		}
		#endregion

		#region fields
		private Assembly assembly;
		#endregion

		#region constructors
		public AssemblyAttributes(Assembly assembly) {
			this.assembly = assembly;
		}
		#endregion

		#region methods
		/// <summary>
		/// The attributes of the assembly that calls this method (e.g. the program's own
		/// executable), not of this library.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AssemblyAttributes GetExecutingAssemblyAttributes() {
			return new AssemblyAttributes(Assembly.GetCallingAssembly());
		}

		/// <summary>
		/// Loads the assembly at the given path (e.g. an installed product's executable).
		/// </summary>
		public static AssemblyAttributes GetAssemblyAttributes(string path) {
			return new AssemblyAttributes(Assembly.LoadFrom(path));
		}

		/// <summary>
		/// Drops the assembly reference; a loaded assembly stays in its domain.
		/// </summary>
		public void Dispose() {
			assembly = null;
		}
		#endregion
	}
}
