/*
 * Declares one factory method that builds the plugin object from the host client.
 */
using DXP;

namespace CSharpPlugin
{
    public interface IPluginFactory
    {
        object InvokePluginFactory(IClient a_client);
    }
}
