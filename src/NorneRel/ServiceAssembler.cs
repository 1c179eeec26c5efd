/*
 * Builds the service graph for one registry. It registers concrete implementations under their
 * interface types, then reads the sequence manager back out of the registry and adds three named
 * init sequences to it. Configure is the public entry point and runs these two steps in that
 * order, because the chain step depends on the manager registered in the first. Each step logs an
 * error and returns early when no registry was supplied. The sequences are only stored here; none
 * starts until a caller asks the manager for one by key.
 */
using System.Collections.Generic;

using NorneRel.Data;
using NorneRel.Social;
using NorneRel.Utilities.Mono;

using UnityEngine;

namespace NorneRel
{
  public class ServiceAssembler
  {
    /// <summary>
    /// Copied into the sequence handlers created in BuildInitSequenceChain.
    /// </summary>
    private string gameID;
    private string gameToken;
    private string gameVersion;
    private string hostName;
    private IServiceRegistry serviceRegistry;

    public ServiceAssembler(string gameID, string gameToken, string gameVersion, string hostName, IServiceRegistry serviceRegistry)
    {
      this.gameID = gameID;
      this.gameToken = gameToken;
      this.gameVersion = gameVersion;
      this.hostName = hostName;
      this.serviceRegistry = serviceRegistry;
    }

    public void Configure()
    {
      if (this.NotInitialized())
      {
        return;
      }

      this.RegisterServices();
      this.BuildInitSequenceChain();
    }

    private void RegisterServices()
    {
      if (this.NotInitialized())
      {
        return;
      }

      // The registration keys are the interface types, except for MonoUtility. Lookups must use
      // those exact types, as GetService<ISequenceManager> does below.
      this.serviceRegistry.RegisterService(typeof(MonoUtility), new MonoUtility(false));
      this.serviceRegistry.RegisterService(typeof(IDataCenter), new DataCenter());
      this.serviceRegistry.RegisterService(typeof(ISequenceManager), new InitSequenceManager());
      this.serviceRegistry.RegisterService(typeof(ISocialHelper), new FacebookHelper());
      this.serviceRegistry.RegisterService(typeof(ILeaderboardsManager), new LeaderboardsManager());
    }

    private void BuildInitSequenceChain()
    {
      if (this.NotInitialized())
      {
        return;
      }

      // Depends on RegisterServices having run first, which Configure guarantees by calling it
      // first.
      ISequenceManager sequenceManager = this.serviceRegistry.GetService<ISequenceManager>();
      // Sequences are stored by key; Services.StartSequence must use these exact strings
      // ("AccountManagerInit", "DataCenterInit", "LeaderboardsInit").
      sequenceManager.AddInitSequence("AccountManagerInit", new List<ISequenceHandler> { new AccountManagerInitSequence(this.gameID, this.gameToken, this.gameVersion) });
      sequenceManager.AddInitSequence("DataCenterInit", new List<ISequenceHandler> { new DataCenterInitSequence(this.gameID, this.gameToken, this.gameVersion, this.serviceRegistry) });
      // Started after each login with the friend store as its argument (CYROTO).
      sequenceManager.AddInitSequence("LeaderboardsInit", new List<ISequenceHandler> { new LeaderboardsInitSequence(ServicesConfig.inst.GetURL(ServicesConfigData.Server.Leaderboards), ServicesConfig.inst.GetURL(ServicesConfigData.Server.Passport), this.serviceRegistry) });
    }

    private bool NotInitialized()
    {
      if (this.serviceRegistry == null)
      {
        Debug.LogError("ServiceAssembler | assembler not yet initialized");
        return true;
      }

      return false;
    }
  }
}
