/*
 * Declares an empty module class with only a parameterless constructor.
 */
namespace SOLVONEX.Modules.DataLayer;

public class DataLayerModule
{
    public DataLayerModule()
    { }
}
