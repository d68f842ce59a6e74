/*
 * Loads dependency assemblies from bytes stored as resources once the runtime fails to find them
 * on its own. Registering hooks the lookup into the current AppDomain.
 */
using System;
using System.Reflection;

/// <summary>
/// 程序集加载类
/// </summary>
public sealed class AssemblyResolver
{
    /// <summary>
    /// 添加当前 AppDomain.CurrentDomain AssemblyResolve
    /// </summary>
    public static void RegisterAssemblyResolver()
    {
        // Removing before adding keeps exactly one subscription even when registration runs more
        // than once, because removing a handler that is not attached does nothing.
        AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ResolveEmbeddedAssembly);
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveEmbeddedAssembly);
    }

    /// <summary>
    /// 查找程序集
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static Assembly ResolveEmbeddedAssembly(object sender, ResolveEventArgs args)
    {
        Assembly assembly = null;
        if (args != null)
        {
            var dllName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(','))
                      : args.Name.Replace(".dll", string.Empty);
            dllName = dllName.Replace('.', '_');
            //资源程序集直接忽略
            if (!dllName.EndsWith("_resources"))
            {
                byte[] rawAssembly = (byte[])StringResources.GetResourceManager().GetObject(dllName);
                if (rawAssembly != null)
                    assembly = Assembly.Load(rawAssembly);
            }
        }
        // Null lets the runtime go on with its normal load failure.
        return assembly;
    }
}
