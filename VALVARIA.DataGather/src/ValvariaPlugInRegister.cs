/*
 * Exposes the name under which Module registers DataGatherIntegrator in the container.
 */
namespace VALVARIA.DataGather
{
    public class ValvariaPlugInRegister
    {
        public string PlugInRegisterKey => "DataGatherIntegrator";
        public ValvariaPlugInRegister() { }
    }
}
