/*
 * Lazily created singleton that builds and holds the game's soft currency, reward, PUB center and
 * daily quest controllers. InitWithAccountId must run before the getters return anything but null.
 * In stand-alone mode it builds only a stand-alone PUB center controller and leaves the rest
 * unset. Otherwise it takes the data center from the service locator, shares one soft currency
 * controller among the others, initialises them and the bundle manager, and registers an exception
 * handler outside debug builds. ReloadModules asks the three data-backed controllers to reload.
 */
using NorneRel;
using NorneRel.Data;
using UnityEngine;

public class FarmCubes {
    
    private const string RAYGUNAPPLICATIONKEY = "YOUR_RAYGUN_API_KEY";
    private static FarmCubes farmCubesInstance;
    private SoftCurrencyRewardController softRewardController;
    private ISoftCurrencyController softCurrencyController;
    private PUBCenterController pubCenterController;
    private ILocalStorage localStorage;
    private DailyQuestSystem dailyQuestSystem;
    private string accountId;


    
    public bool AndroidBackButtonEnabled = true;
    public ISoftCurrencyController SoftCurrencyController {
        get { return softCurrencyController; }
    }
    public PUBCenterController PubCenterController {
        get { return pubCenterController; }
    }
    public SoftCurrencyRewardController SoftRewardController {
        get { return softRewardController; }
    }

    public DailyQuestSystem DailyQuestSystem {
        get {
            return dailyQuestSystem;
        }
    }
	public static FarmCubes getInstance() {
        if (farmCubesInstance == null) {
            farmCubesInstance = new FarmCubes();
        }
        return farmCubesInstance;
    }

    public void InitWithAccountId(bool standAlone = false) {
        accountId = "inited";
        if (standAlone) {
            pubCenterController = new PUBCenterControllerStandAlone();
            return;
        }

        IDataCenter dc = Services.GetService<IDataCenter>();

        // Built first because the PUB center, the reward controller and the daily quest system
        // each take it in their constructors.
        softCurrencyController = new SoftCurrencyController(dc);
        pubCenterController = new PUBCenterController(dc, softCurrencyController);
        softRewardController = new SoftCurrencyRewardController(dc, softCurrencyController);
		dailyQuestSystem = new DailyQuestSystem(new FarmTasksInfo(), new LocalStorage("Shared"), softCurrencyController);
	
        
        // Init runs only after every controller exists, since the reward and PUB center
        // controllers share the currency controller.
        pubCenterController.Init();
        softRewardController.Init();

        BundlePackageManager.Init();

		// The exception handler is registered only outside debug builds.
		if(!Debug.isDebugBuild) {
			RaygunExceptionHandlerObject raygunExceptionHandlerObject = new RaygunExceptionHandlerObject();
			raygunExceptionHandlerObject.Init(RAYGUNAPPLICATIONKEY);
		}
    }

    public void ReloadModules() {
        softCurrencyController.Reload();
        pubCenterController.Reload();
        softRewardController.Reload();
    }
}
