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
        AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ResolveEmbeddedAssembly);
        AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveEmbeddedAssembly);
    }

    /// <summary>
    /// 查找程序集
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static System.Reflection.Assembly ResolveEmbeddedAssembly(object sender, ResolveEventArgs args)
    {
        System.Reflection.Assembly ass = null;
        if (args != null)
        {
            var dllName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(','))
                      : args.Name.Replace(".dl" + "l", string.Empty);
            dllName = dllName.Replace('.', '_');
            //资源程序集直接忽略
            if (!dllName.EndsWith("_res" + "ources"))
            {
                byte[] rawAssembly = (byte[])StringResources.GetResourceManager().GetObject(dllName);
                if (rawAssembly != null)
                    ass = Assembly.Load(rawAssembly);
            }
        }
        return ass;
    }
}
