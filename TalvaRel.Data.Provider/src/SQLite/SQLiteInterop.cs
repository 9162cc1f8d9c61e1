/*
 * Checks that the SQLite native interop can be loaded by opening an in-memory connection under a
 * lock. A success is kept in a static flag, so later calls return at once. A failure leaves the
 * flag false, so the next call tries again, and throws an exception that names the host assembly
 * the call should be added to.
 */
namespace TalvaRel.Data.Provider.SQLite
{
	using System;
	using System.Data.SQLite;
	using System.Reflection;

	public static class SQLiteInterop
	{
		private static object _lock = new object();
		private static bool IsReferencedByHost = false;

		public static void EnsureHostReference()
		{
			lock (_lock)
			{
				if (IsReferencedByHost)
					return;

				try
				{
					// Opening an in-memory database makes the interop library load without
					// touching any file.
					using (var conn = new SQLiteConnection(new SQLiteConnectionStringBuilder() { DataSource = ":memory:" }.ToString()))
					{
						conn.Open();
						conn.Shutdown();
					}
					IsReferencedByHost = true;
				}
				catch (Exception ex)
				{
					// GetCallingAssembly gives the assembly whose code called this method. When
					// the entry and calling assemblies differ and neither is this one, both names
					// are joined, for example App/Plugin.
					var callingAssembly = Assembly.GetCallingAssembly();
					var assemblyName = callingAssembly.GetName().Name;
					var entryAssembly = Assembly.GetEntryAssembly();

					if (entryAssembly != null)
					{
						assemblyName = entryAssembly?.GetName().Name;
					}

					if (!typeof(SQLiteInterop).Assembly.Equals(callingAssembly) && entryAssembly != null && !entryAssembly.Equals(callingAssembly))
					{
						//we have chained hosts
						assemblyName = assemblyName +
							(assemblyName.Length <= 0 ? string.Empty : "/") + callingAssembly.GetName().Name;
					}

					throw new Exception($"Add SQLiteInterop.EnsureHostReference() call to the host/entry/calling assembly ({assemblyName}) as early as possible to ensures that project build incoporates the interop dll's.", ex);
				}
			}
		}
	}
}
