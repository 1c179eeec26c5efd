/*
 * Static facade over one process-wide service registry. Init records the game identifiers, creates
 * a fresh registry and runs ServiceAssembler on it. Every other member dereferences that registry,
 * so each one needs Init to have been called. After Dispose the registry is null, and those calls
 * throw a null reference until Init runs again.
 */
using System;
using System.Reflection;

namespace NorneRel
{
  public class Services
  {
    private static IServiceRegistry serviceRegistry;

    public static string HostName { get; private set; }

    public static string GameID { get; private set; }

    public static string GameToken { get; private set; }

    public static string GameVersion { get; private set; }

    public Services()
    {
    }

    public static void Init(string gameId, string gameToken, string gameVersion, string hostName)
    {
      Services.HostName = hostName;
      Services.GameID = gameId;
      Services.GameToken = gameToken;
      Services.GameVersion = gameVersion;
      // A new registry is created on each call, so services registered before a repeated Init are
      // not carried over.
      Services.serviceRegistry = new ServiceRegistry();

      ServiceAssembler serviceAssembler = new ServiceAssembler(Services.GameID, Services.GameToken, Services.GameVersion, Services.HostName, Services.serviceRegistry);
      serviceAssembler.Configure();
    }

    public static void Dispose()
    {
      if (Services.serviceRegistry != null)
      {
        serviceRegistry.Dispose();
      }

      Services.serviceRegistry = null;
    }

    public static bool RegisterService(Type type, object service, bool overwriteExisting = false)
    {
      return Services.serviceRegistry.RegisterService(type, service, overwriteExisting);
    }

    public static T GetService<T>()
    {
      return Services.serviceRegistry.GetService<T>();
    }

    public static object GetServiceByType(Type type)
    {
      Type servicesType = typeof(Services);
      // Looks the generic method up by name and closes it over the runtime type, so
      // GetServiceByType(typeof(X)) behaves like GetService<X>(). Invoke gets a null target and no
      // arguments because the method is static and parameterless.
      MethodInfo methodInfo = servicesType.GetMethod("GetService");
      MethodInfo genericMethod = methodInfo.MakeGenericMethod(new[] { type });

      return genericMethod.Invoke(null, null);
    }

    public static void RemoveService<T>()
    {
      Services.serviceRegistry.RemoveService<T>();
    }

    public static void StartSequence(string key, Action<bool> onCompleteCallback = null, params object[] extraArgs)
    {
      Services.GetService<ISequenceManager>().Start(key, onCompleteCallback, extraArgs);
    }
  }
}
