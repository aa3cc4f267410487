/*
 * Base class that stores the data service derived query repositories run their operations through.
 */
using SOLVONEX.SharedLibrary.Services;

namespace SOLVONEX.Modules.DataLayer.Common
{
	public abstract class QueryRepositoryBase
	{
		protected QueryRepositoryBase (IDataService parent) {
			Parent = parent;
		}

		/// <summary>
		/// Leaves Parent null until a derived class assigns it.
		/// </summary>
		protected QueryRepositoryBase () { }

		protected IDataService Parent { get; set; }
	}
}
