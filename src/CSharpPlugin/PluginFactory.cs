/*
 * Entry point the DXP client calls to create the plug-in. It configures log4net from a file named
 * after the assembly path plus ".config" when one exists, then returns a new server module named
 * TeldeRen.
 */
using System.Runtime.InteropServices;
using DXP;
using System;
using System.IO;
using System.Reflection;

namespace CSharpPlugin
{
    [ClassInterface(ClassInterfaceType.None)]
    public class PluginFactory : IPluginFactory
    {
        public Object InvokePluginFactory(IClient a_client)
        {
            FileInfo executingConfig = new FileInfo(Assembly.GetExecutingAssembly().Location + ".config");
            if (executingConfig.Exists)
            {
                log4net.Config.XmlConfigurator.Configure(executingConfig);
            }

            return new CServerModule(a_client, "TeldeRen");
        }
    }
}
