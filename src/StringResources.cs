using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal sealed class StringResources
{
	private static ResourceManager resourceManager;

	private static CultureInfo resourceCulture;

	internal StringResources()
	{
	}

	internal static ResourceManager GetResourceManager()
	{
		if (resourceManager == null)
		{
			resourceManager = new ResourceManager(StringDecoder.Decode(1986874673), typeof(StringResources).Assembly);
		}
		return resourceManager;
	}

	internal static CultureInfo GetCulture()
	{
		return resourceCulture;
	}

	internal static void SetCulture(CultureInfo culture)
	{
		resourceCulture = culture;
	}

	internal static byte[] GetBytes()
	{
		return (byte[])GetResourceManager().GetObject(StringDecoder.Decode(1986874686), resourceCulture);
	}
}
