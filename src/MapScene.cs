/*
 * Runs the scrollable level map scene. Start calls LoadScene, which picks a target level and its
 * map order and then calls LoadMap. LoadMap uses a Resources prefab when there is one, otherwise
 * it downloads an asset bundle and builds a movie clip; both paths end in InitMap. InitMap chains
 * coroutines: UpdateMapPosition waits for the map to render and sets the camera scroll limits,
 * then InitPillowsAndDots creates pillows and friend labels from the clip's named children. Every
 * outcome, success or failure, ends by calling the onLoadMap callback, normally EndInit, which
 * scrolls to a level. Update then handles inertial scrolling, the previous/next map buttons and
 * pillow culling, while the kitten methods keep a chase path in UserData.catchMe.
 */
using pumpkin.display;
using pumpkin.events;
using PFExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapScene : BaseScene {
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened map scene.
    /// </summary>
    public static MapScene instance { get; private set; }

    /// <summary>
    /// Level the map should open on. LoadScene replaces 0 with GetCurrentLevel(), and SetMapLevel
    /// may change it when a different map order is loaded.
    /// </summary>
    public static int toLevelId;
    /// <summary>
    /// When not null, ScrollToLevel puts the camera at this saved position instead of at the target
    /// pillow.
    /// </summary>
    public static MapLastPosition lastPosition;

	/// <summary>
	/// Stays true until the first map reaches InitMap. That one-time branch re-arms onLoadMap with
	/// EndInit and retargets toLevelId through SetMapLevel.
	/// </summary>
	private bool bStartMap = true;
    private GameObject _mcbObjectPrefab;
    /// <summary>
    /// Scroll limits in map space, set by UpdateMapPosition. minY and maxY are these values moved
    /// inward by half the screen height.
    /// </summary>
    private int bottomCamPos;
    [SerializeField] private GameObject currentLevelLabel;
    [SerializeField] private GameObject dotPrefab;
    [SerializeField] private GameObject friendPrefab;
    [SerializeField] private GameObject kittenPrefab;
    [SerializeField] private GameObject pillowPrefab;
    [SerializeField] private GameObject topCloud;
    [SerializeField] private GameObject bottomCloud;
    private Transform friendsTransform;
    private bool isInited;
    /// <summary>
    /// When true as the first map initialises, InitMap shows the internet alert window.
    /// </summary>
    private bool bMapNotLoaded;
    private float lastCamY;
    private Pillow lastOverPillow;
    private float lastTouchY;
    private tk2dCamera mainCamera;
    private Transform mapContent;
    public float maxY;
    private float minY;
    /// <summary>
    /// Completion callback for map loading. LoadMap, InitMap and InitPillowsAndDots call it on
    /// success or failure, and EndInit clears it so it runs once.
    /// </summary>
    private Action onLoadMap;
    private Transform pillowsTransform;
    private float pressDownTime;
    private float pressDownY;
    private float pressUpTime;
    private float scrollVelocity;
    private int toMapOrder;
    private int topCamPos;
    /// <summary>
    /// Seconds taken for a fling velocity to decay to zero in Update.
    /// </summary>
    private readonly float inertialDuration = 1f;

    private float mapHeight;
    /// <summary>
    /// The one loaded map: its GameObject plus Exist/Loaded flags. Several methods declare a local
    /// int with the same name, which hides this field inside them.
    /// </summary>
    private MapOrderData mapOrder;
    private float mapPosition;
    private string bundleURL;

    /// <summary>
    /// Off-screen parking spot for a new map until UpdateMapPosition moves it to its final
    /// position.
    /// </summary>
    private readonly Vector3 initPos = new Vector3(-1000, -1000, 100);
    /// <summary>
    /// Every pillow of the loaded map, bonus pillows included. InitPillowsAndDots adopts its list
    /// only while this one is empty; later loads can only replace bonus entries in place.
    /// </summary>
    private List<Pillow> pillowOnMap = new List<Pillow>();
    /// <summary>
    /// Only ordinary "level_" pillows. The kitten code sorts them by dotID and uses them as the
    /// chase path.
    /// </summary>
    public List<Pillow> simplePillows = new List<Pillow>();
    private KittenAnimator kitten;
    public ZoneLibItem currentZone { get; private set; }
    public bool isRunStarted;

    /// <summary>
    /// instance is assigned before base.Awake so that code run from the base class can already
    /// reach it. Setting NGUI's fallThrough sends input that hits no other UI element to this
    /// object, which is how OnPress, OnDrag and OnClick receive events.
    /// </summary>
    protected override void Awake() {

        instance = this;

		SpriteLibrary.ClearAll ();

        base.Awake();

        mainCamera = GlobalSceneManager.instance.mainCamera;
		UICamera.fallThrough = base.gameObject;

	}

    /// <summary>
    /// The orientation is applied before LoadScene so that camera zoom and bounds use the current
    /// screen. LoadScene only starts loading, which finishes asynchronously.
    /// </summary>
    protected override void Start() 
    {
        base.Start();

        GlobalSceneManager.instance.onScreenOrientationChange += UpdateOrientation;
        UpdateOrientation(Screen.orientation);

        FriendsManager.LoadFriends();

        LoadScene();

        UserData.instance.CheckLocalTimestamp();
        UserData.instance.catchMe.CheckIfCooldownFinished();

        // A new player whose tutorial 1 is still pending and whose unlocked level id is at most 1
        // is sent straight into the first level.
        if (TutorialController.instance.OnlyCheckNeedTutorial(1) && UserData.instance.CurrentUnlockedLevel.id <= 1) {
            GlobalSceneManager.instance.ShowLevel(LevelLibrary.instance.items[0]);
        }

        // A chase that started but has run out of time is closed here: its end time is set to now
        // and catchMe enters cooldown.
        if (UserData.instance.catchMe.IsStarted && !UserData.instance.catchMe.IsTimeLeft()) {
            UserData.instance.catchMe.ChaseEndTime = PFExtension.GetTimestamp();
            UserData.instance.catchMe.IsCooldown = true;
        }

        TutorialController.instance.CheckNeedTutorial(0);
        GlobalSceneManager.instance.TouchControlsSetActive(true);
    }

    /// <summary>
    /// Saves the camera position and orientation to UserData before teardown. It then unsubscribes
    /// from orientation events and unloads the bundle that LoadMap downloaded, if there was one.
    /// </summary>
    protected override void OnDestroy() 
    {
        if (mainCamera)
        {
            UserData.instance.lastCamPosition = new MapLastPosition(mainCamera.transform.localPosition, GlobalSceneManager.instance.screenOrientation);
        }

        base.OnDestroy();

        GlobalSceneManager.instance.onScreenOrientationChange -= UpdateOrientation;
        GlobalSceneManager.instance.TouchControlsSetActive(false);

        if (!string.IsNullOrEmpty(bundleURL))
            DLCManager.UnloadAssetBundle(bundleURL);
    }

    /// <summary>
    /// When the loaded order differs from the map of toLevelId, retargets toLevelId to the last
    /// level of that map's last zone. For example, if toLevelId lies on order 3 but order 2 loaded,
    /// toLevelId becomes the last level of order 2's last zone.
    /// </summary>
    private void SetMapLevel(int order)
    {
        int mapOrder = GetMapOrder(toLevelId);
        if (order == mapOrder) return;
        Debug.Log(string.Format("SetMapLevel order {0} mapOrder {1}", order, mapOrder));
        MapLibItem map = MapLibrary.instance.GetByOrder(order);

        ZoneLibItem zone = map.LastZone;
        int level = zone.LastLevel;
        toLevelId = level;
    }

    /// <summary>
    /// A level whose map id is unknown to MapLibrary is treated as lying on the highest map order.
    /// </summary>
    private int GetMapOrder(int levelId){
        int mapId = LevelLibrary.instance.GetItem(levelId).globalMapID;
        MapLibItem map = MapLibrary.instance.GetItemRaw(mapId);
        if (map == null){
            return MapLibrary.instance.GetMaxOrderId();
        }
        return map.order;
    }

    private void LoadScene() {
        _mcbObjectPrefab = Resources.Load<GameObject>("mcbPref");

        mapContent = transform.Find("MapContent");
        pillowsTransform = transform.Find("PillowsAndDots").Find("Pillows");
        friendsTransform = transform.Find("Friends");

        // update last notification timestamp
        if (UserData.instance.showNotificationWindow && UserData.instance.life.count == 0 && UserData.instance.lastShowNotification == 0) {
            // Backdates lastShowNotification by 86500 seconds. Update compares the elapsed time
            // against PFExtension.secondsInDay to decide when to show the notification.
            UserData.instance.lastShowNotification = PFExtension.GetTimestamp() - 86500;
        }

        Debug.Log(string.Format("toLevel: {0} => CurrentUnlockedLevel {1}", toLevelId, UserData.instance.CurrentUnlockedLevel.id));

        if (toLevelId == 0) {
            toLevelId = GetCurrentLevel();
        }

        currentZone = ZoneLibrary.instance.GetByLevel(toLevelId);
        int mapOrder = GetMapOrder(toLevelId);

        toMapOrder = mapOrder;

        checkCanShowChangeSceneBtns();

        // Provisional lower scroll limit. Resize replaces it once UpdateMapPosition knows the map
        // height.
        minY = mainCamera.ScreenExtents.height * 0.5f;

        // Scales the zoom by the ratio of the screen-extents width to 860 map units. The camera x
        // of 430 below is the centre of that width.
        float camZoom = Mathf.Abs(mainCamera.ScreenExtents.width * mainCamera.ZoomFactor / 860);
        ZoomCamera(camZoom);

        mainCamera.transform.localPosition = new Vector3(430, minY, 0);

        // Set before LoadMap so that even an immediate failure inside LoadMap finishes
        // initialisation through EndInit.
        onLoadMap = EndInit;
        LoadMap(mapOrder);
    }

    /// <summary>
    /// Previous is allowed from order 2 upward. Next needs a map at toMapOrder + 1 whose first zone
    /// is not in design.
    /// </summary>
    private void checkCanShowChangeSceneBtns()
    {
        if (toMapOrder >= 2)
        {
            canShowPreviousMap = true;
        }
        else
        {
            canShowPreviousMap = false;
        }

        MapLibItem mapForNextOrder = MapLibrary.instance.GetByOrder(toMapOrder + 1);

        if (mapForNextOrder != null && !ZoneLibrary.instance.IsZoneInDesign(mapForNextOrder.zones[0]))
        {
            canShowNextMap = true;
        }
        else
        {
            canShowNextMap = false;
        }
    }

    /// <summary>
    /// Opens on the player's current level unless LoadScene was given a different target. isInited
    /// is set only after scrolling.
    /// </summary>
    private void EndInit() {
        Debug.Log(string.Format("EndInit: toLevelId {0} unlock {1}", toLevelId, UserData.instance.CurrentUnlockedLevel.id));
        onLoadMap = null;
        if (toLevelId == 0 || toLevelId == UserData.instance.CurrentUnlockedLevel.id) {
            ScrollToCurrentLevel();
        }
        else {
            ScrollToLevel(toLevelId);
        }
        isInited = true;
    }

	/// <summary>
	/// Skips reloading an order that is already present. On the first call the field is still null,
	/// so a new MapOrderData is created even though LoadScene already set toMapOrder.
	/// </summary>
	private void LoadMap(int order) {
		if (toMapOrder == order && mapOrder != null && mapOrder.Exist) {
			return;
		}

		if (mapOrder == null) {
			mapOrder = new MapOrderData (null);
		} else {
			mapOrder.Exist = true;
		}
		
		toMapOrder = order;
		
		MapLibItem map = MapLibrary.instance.GetByOrder(order);
		
		// An unknown non-zero order ends loading at once through the callback.
		if (map == null && order != 0) {
		 	if (onLoadMap != null) {
				onLoadMap();
			}
            return;
        }

		BundleLibItem bundle = null;

        MapUI.instance.SetNextAndPreviousMapsAvailability(order);
		
		if (map != null) {
			Debug.Log(string.Format("order: {0}; mapLib.id: {1}", order, map.id));
			bundle = BundleLibrary.instance.GetItemByMap(map.id);
			Debug.Log(bundle != null?string.Format("order: {0}; bundle title: {1}; url: {2}", order, bundle.title, bundle.url):"bundle is null");
		}

		// The map source is chosen in this order: a Resources prefab at Maps/map_N/map, else the
		// map's bundle downloaded as "map_N.swf.bytes", else no map and just the callback.
		GameObject _prefabMapObject = Resources.Load<GameObject>("Maps/map_"+order+"/map");
		GameObject _mapObject = null;
		
		if(_prefabMapObject != null)
		{
			_mapObject = Instantiate(_prefabMapObject);
			_mapObject.name = "map #" + order;
		}
		
		if(_mapObject != null) 
		{
			InitMap(_mapObject, bundle);
		}
		else if(bundle != null)
		{
			bundleURL = bundle.url;

			string mapSWFName = string.Format("map_{0}.swf", order);
			StartCoroutine(DownloadBundle(bundle.url, mapSWFName + ".bytes", bundle, InitMap));
		}
		else {
			if (onLoadMap != null) {
				onLoadMap();
			}
		}
	} 
	
	/// <summary>
	/// Waits on DLCManager's download coroutine, which hands the loaded object and the bundle item
	/// to the callback (InitMap here).
	/// </summary>
	private IEnumerator DownloadBundle(string url, string name, BundleLibItem libItem, Action<UnityEngine.Object, BundleLibItem> callback)
	{
		yield return StartCoroutine(DLCManager.DownloadAssetBundle(url, 0, name, libItem, callback));
	}

	/// <summary>
	/// Called directly for Resources prefabs and as the download callback for bundles.
	/// </summary>
	private void InitMap(UnityEngine.Object map, BundleLibItem bundle) 
	{
		if(map == null)
		{
			// A failed load with a known bundle map marks the map as not existing. In that branch
			// onLoadMap is not called.
			if(bundle != null && bundle.globalMapID > 0)
			{
				MapLibItem item = MapLibrary.instance.GetItem(bundle.globalMapID);
				if(item != null && mapOrder != null)
				{
                    Debug.Log("CHECK InitMap done, map null, .Exist = false");
					mapOrder.Exist = false;
				}
			}
			else if (onLoadMap != null) 
			{
				onLoadMap();
			}
			return;
		}
		
		// When the map came from a bundle, its order is taken from the bundle's map rather than
		// from toMapOrder.
		int order = toMapOrder;
		if(bundle != null)
		{
			order = MapLibrary.instance.GetItem(bundle.globalMapID).order;
		}
		
		// A bundle result that is not a GameObject is rebuilt as a movie clip from the swf in the
		// loaded bundles.
		GameObject _mapObject = map as GameObject;
		if(_mapObject == null) 
		{
			string mapSWFName = string.Format("map_{0}.swf", order);
			
			_mapObject = InstantiateMovieClipBehaviourGameObject(mapSWFName, "map", "map #" + order);
			// The bundles hold no such clip either: handled as a failed bundle load.
			if(_mapObject == null)
			{
				InitMap(null, bundle);
				return;
			}
		}
		
		MovieClipBehaviour mcb = _mapObject.GetComponent<MovieClipBehaviour>();
		pumpkin.display.MovieClip mc = mcb.movieClip;
		
		_mapObject.transform.parent = mapContent;
		_mapObject.transform.localPosition = initPos;

		// The collider matches the clip size so that the raycasts in OnDrag and UpdateVisibleMaps
		// can find the map by its "map #N" name.
		BoxCollider boxCollider = _mapObject.AddComponent<BoxCollider> ();
        boxCollider.size = new Vector2(mc.width, mc.height);
        boxCollider.center = new Vector2(mc.width/2f, mc.height/2f);
		
		mapOrder.Object = _mapObject;


		// Runs only for the first map, after its real order is known, so that toLevelId points
		// into the map that actually loaded.
		if (bStartMap)
		{
			onLoadMap = EndInit;
			bStartMap = false;
			SetMapLevel(order);
			toMapOrder = order;
			if (bMapNotLoaded)
			{
				WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
			}
		}
    
        StartCoroutine(UpdateMapPosition(mc, _mapObject.transform, order));
	}

	private bool orientationChanged;
	/// <summary>
	/// Polls at each end of frame until the renderer reports a height, giving up after about 10
	/// seconds of frame time. The map always sits at y = 0. Example with sizeY 3000, cloud height
	/// 400 and padding 0: topCamPos = 3000 + (400 - 120) = 3280 and bottomCamPos = -(400 - 100) =
	/// -300.
	/// </summary>
	private IEnumerator UpdateMapPosition(pumpkin.display.MovieClip mc, Transform mapTr, int order) {
        float timer = 0;
        while (mapTr.gameObject.GetComponent<Renderer>().bounds.size.y <= 0) {
            timer += Time.deltaTime;
            if (timer > 10) {
                break;
            }
			yield return new WaitForEndOfFrame();
		}

        float sizeY = mapTr.gameObject.GetComponent<Renderer>().bounds.size.y - 2;
        int padding = 0;
		
		// Zone 155 gets 40 extra padding, which lowers both topCamPos and the top cloud by 40.
		if(currentZone.id == 155)
		{
			padding = 40;
		}

		float y = 0;

		// topCamPos is only ever raised here, never lowered.
		if (y + sizeY > topCamPos) {
			topCamPos = (int) (y + sizeY + (topCloud.GetComponent<Renderer>().bounds.size.y - (120 + padding)));
		}

		bottomCamPos = (int) (y - (topCloud.GetComponent<Renderer>().bounds.size.y - 100));
		
		mapPosition = y;

		mapTr.localPosition = new Vector3(0, y, 1);
		
		topCloud.transform.position = new Vector3(topCloud.transform.position.x, sizeY + 145 - padding, topCloud.transform.position.z);
		
		mapHeight = sizeY;

			// Converts the new bounds into minY and maxY before pillows are built.
			Resize();

		StartCoroutine(InitPillowsAndDots(mc, order));
	}
	

	/// <summary>
	/// Returns null when no loaded bundle contains the swf. Otherwise it loads the clip by the
	/// "swfName:linkageName" address onto a copy of mcbPref.
	/// </summary>
	private GameObject InstantiateMovieClipBehaviourGameObject(string swfName, string linkageName, string goName, string renderLayer="Default")
	{
		if(!DLCManager.IsSwfAvailableInBundles(swfName)) {
			Debug.LogWarning(string.Format("Attention! Bundles don't contain \"{0}\"!", swfName));
			return null;
		}
		
		string url = swfName + ":" + linkageName;
		
		GameObject clipObject = Instantiate(_mcbObjectPrefab);
		
		MovieClipBehaviour mcb = clipObject.GetComponent<MovieClipBehaviour>();
		
		mcb.GetComponent<Renderer>().sortingLayerName = renderLayer;
		mcb.loadMovieClip(url);
		
		clipObject.name = goName;
		return clipObject;
	}

	/// <summary>
	/// Waits one frame, then walks the clip's children. Children named "level_N" become level
	/// pillows and "bonus_N" become bonus pillows. Clip y points down, so it is negated and then
	/// offset by mapPosition.
	/// </summary>
	private IEnumerator InitPillowsAndDots(pumpkin.display.MovieClip mc, int order) {
        yield return new WaitForEndOfFrame();

        LevelLibrary levelsLib = LevelLibrary.instance;

        List<Pillow> pillowsList = new List<Pillow>();
        List<int> zoneLevelsList = new List<int>();

        int counter = 0;

        bool labelSetted = false;

        LevelLibItem currentLevel = UserData.instance.CurrentUnlockedLevel;

        // Keeps the last level opened from the map from pointing past the current unlocked dot.
        if(UserData.instance.iLastLevelOpenedFromMap > currentLevel.dotID) {
            UserData.instance.iLastLevelOpenedFromMap = currentLevel.dotID;
        }

        int lastAvailableLevelId = LevelLibrary.instance.CheckLevelAvailability(currentLevel.id);
        LevelLibItem lastAvailableLevel = LevelLibrary.instance.GetItem(lastAvailableLevelId);

        // In advertising zones the child number indexes the zone's own level list: level_3 uses
        // zoneLevelsList[2].
        if(currentZone.isAdvertasing) {
            zoneLevelsList = currentZone.levels;
        }

        for (int i = 0; i < mc.numChildren; i++) {
            DisplayObject go = mc.getChildAt(i);

            if (go.name == string.Empty) {
                continue;
            }

            Vector3 pillowPosition = new Vector3(go.x, -go.y, 0);

            pillowPosition.y += mapPosition;

            if (go.name.StartsWith("level_")) {
                // Takes the text after "level_"; Convert.ToInt32 throws if it is not numeric.
                int id = Convert.ToInt32(go.name.Substring(6));

                Pillow pillow = null;

                // A pillow already named for this id is kept, and nothing more is done for this
                // child.
                if (pillowOnMap.Count > 0) {
                    pillow = pillowOnMap.Find(o => o.name.Equals("pillow [" + id + "]"));
                }

                if (pillow == null) {
                    LevelLibItem levelLibData;

                    if(currentZone.isAdvertasing) {
                        levelLibData = levelsLib.FindLevel(LevelLibItem.TYPE_ADV, zoneLevelsList[id - 1]);
                    }
                    else {
                        levelLibData = levelsLib.FindLevel(LevelLibItem.TYPE_USUAL, id);
                    }

                    // break, not continue: the first child with no level data stops processing of
                    // every remaining child.
                    if (levelLibData == null) {
                        break;
                    }

                    Pillow _pillowItemObject = Instantiate(pillowPrefab).GetComponent<Pillow>();
                    _pillowItemObject.Load(levelLibData);

                    _pillowItemObject.transform.parent = pillowsTransform;
                    // pillowPosition.z is 0, so this puts the pillow at z = -1, in front of the
                    // map.
                    _pillowItemObject.transform.localPosition = pillowPosition + new Vector3(0, 0, -pillowPosition.z - 1);
                    _pillowItemObject.name = "pillow [" + id + "]";

                    pillowsList.Add(_pillowItemObject);

                    simplePillows.Add(_pillowItemObject);

                    // The current-level label goes onto the first pillow that matches. Advertising
                    // zones use the zone's current level, or dot 1 when it has none.
                    if (!labelSetted) {

                        if (currentZone.isAdvertasing) {
                            LevelLibItem currentLevelForZone = UserData.instance.levelStatistics.GetCurrentLevelForZone(currentZone);

                            if (currentLevelForZone != null) {
                                if (id == currentLevelForZone.dotID) {
                                    labelSetted = true;
                                    currentLevelLabel.transform.localPosition = _pillowItemObject.transform.localPosition;
                                }
                            }
                            else {
                                if (id == 1) {
                                    labelSetted = true;
                                    currentLevelLabel.transform.localPosition = _pillowItemObject.transform.localPosition;
                                }
                            }
                        }
                        else if ((currentLevel.dotID == id && UserData.instance.iLastLevelOpenedFromMap == id && UserData.instance.iLastLevelOpenedFromMap <= lastAvailableLevel.dotID) ||
                            (currentLevel.dotID > lastAvailableLevel.dotID && lastAvailableLevel.dotID == id)) {
                            labelSetted = true;
                            currentLevelLabel.transform.localPosition = _pillowItemObject.transform.localPosition;
                        }
                    }

                    counter += 1;

                    // Friend labels appear only up to the last available dot, with at most three
                    // per pillow. The offset layout uses the full friend count, so five friends
                    // use the three-label layout.
                    if (levelLibData.isUsualType) {
                        List<FriendData> friends = FriendsManager.GetByLevel(levelLibData.dotID);
						int index = 0;
						int count = friends.Count;

                        foreach (FriendData friendInfo in friends) {
                            if (id <= lastAvailableLevel.dotID) {
                                MapFriend _friendItemObject = Instantiate(friendPrefab).GetComponent<MapFriend>();
                                _friendItemObject.Load(friendInfo, index);

                                _friendItemObject.transform.parent = friendsTransform;

                                _friendItemObject.transform.localPosition = _pillowItemObject.transform.localPosition
									+ GetFriendMapLabelPositionOffset(count, index);

								_pillowItemObject.AddMapFriendLabelAnimator(_friendItemObject.GetComponent<Animator>());
								
                                index += 1;

                                if (index > 2) {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (go.name.StartsWith("bonus_")) {
                string name = go.name.Substring(6);
                int id = Convert.ToInt32(name);
                LevelLibItem levelData = levelsLib.FindLevel(LevelLibItem.TYPE_BONUS, id);

                if (levelData != null) {
                    int bonusIndex = -1;
                    if (pillowOnMap.Count > 0) {
                        bonusIndex = pillowOnMap.FindIndex(o => o.name.Contains("pillowBonus [" + id + "]"));

                        if (bonusIndex != -1)
                        {
                            Destroy(pillowOnMap[bonusIndex].gameObject);
                            pillowOnMap[bonusIndex] = null;
                        }
                    }

                    Pillow _pillowItemObject = Instantiate(pillowPrefab).GetComponent<Pillow>();

                    MapLibItem currentMap = MapLibrary.instance.GetByOrder(order);

					_pillowItemObject.Load(levelData, BundleLibrary.instance.GetItemByMapOrLast(currentMap.id));

                    _pillowItemObject.transform.parent = pillowsTransform;
                    _pillowItemObject.transform.localPosition = pillowPosition + new Vector3(0, 0, -pillowPosition.z - 1);
                    _pillowItemObject.transform.name = "pillowBonus [" + id + "]";

                    if (bonusIndex != -1) {
                        pillowOnMap[bonusIndex] = _pillowItemObject;
                    }
                    else {
                        pillowsList.Add(_pillowItemObject);
                    }
                }

            }
        }

        // The built list is adopted only when no pillows were stored before.
        if (pillowOnMap.Count <= 0) {
            pillowOnMap = pillowsList;
        }

        mapOrder.Loaded = true;

        StartCoroutine(ShowCatTutorialLater());

        // The kitten chase starts only outside cooldown, and only when the current dot is among
        // the pillows or the chase target pillow is on the map.
        if (!UserData.instance.catchMe.IsCooldown) {

            simplePillows = simplePillows.OrderBy(pillow => pillow.level.dotID).ToList();

            int currentIndex = simplePillows.FindIndex(x => x.level.dotID == currentLevel.dotID);
            if (currentIndex != -1 || pillowOnMap.FirstOrDefault(item => item.level.dotID == UserData.instance.catchMe.TargetLevel) != null) {
                if (kitten == null) {
                    StartCoroutine(CreateKittenAndPathCoroutine()); 
                }
            }
        }

        // Last step of a successful load; normally runs EndInit.
        if (onLoadMap != null) {
            onLoadMap();
        }
    }

	/// <summary>
	/// Offsets for friend labels above a pillow, by total friend count: 1 is centred, 2 are placed
	/// left and right, 3 or more form a top/left/right trio. The z values keep overlapping labels
	/// in order.
	/// </summary>
	private Vector3 GetFriendMapLabelPositionOffset(int amount, int index){
		switch(amount){
		case 0:
			return Vector3.zero;

		case 1:
			return new Vector3 (0, 10, 0);

		case 2:
			if (index == 0)
				return new Vector3 (-25, 10, 0);
			else
				return new Vector3 (25, 10, -2);

		default:
			if (index == 0)
				return new Vector3 (0, 20, -2);
			else if (index == 1) 
				return new Vector3 (-27, 10, 0);
			else
				return new Vector3 (27, 8, -4);
		}
	}
	

	/// <summary>
	/// Re-zooms to the 860-unit width and derives the clamped camera range from the map bounds and
	/// half the screen height.
	/// </summary>
	private void Resize() {
		float camZoom = Mathf.Abs(mainCamera.ScreenExtents.width * mainCamera.ZoomFactor / 860);
        ZoomCamera(camZoom);
		
		minY = bottomCamPos + mainCamera.ScreenExtents.height * 0.5f;
		maxY = topCamPos - mainCamera.ScreenExtents.height * 0.5f;
	}

	private void ZoomCamera(float koef)
	{
		mainCamera.ZoomFactor = koef;
		mainCamera.UpdateCameraMatrix ();
	}

    /// <summary>
    /// After a rotation, recomputes bounds, clamps the camera into them and resets the touch zoom
    /// and move baselines to the new zoom factor. orientationChanged makes the next Update hide
    /// both map-change buttons.
    /// </summary>
    protected override void UpdateOrientation(ScreenOrientation newOrientation) {
        base.UpdateOrientation(newOrientation);
		Resize();
        UpdateVisibleMaps();
        Vector3 pos = mainCamera.transform.localPosition;
        pos.y = pos.y.ToLimited(minY, maxY);
        mainCamera.transform.localPosition = pos;
        TouchMove.defaultCamSize = mainCamera.ZoomFactor;
		TouchZoom.minScale = mainCamera.ZoomFactor;
		TouchZoom.tempZoomFactor = mainCamera.ZoomFactor;
		orientationChanged = true;

        // Tutorial scenario 100500 and an open tutorial cat both recentre on the current level;
        // the cat's tutorial is shown again after a delay.
        if (TutorialController.instance.NotEndedScenario == 100500) {
            ScrollToCurrentLevel();
        }

        if(TutorialCatAnimationSlide.catOpened) {
            ScrollToCurrentLevel();

            StartCoroutine(ShowCatTutorialLater());
        }
	}

    /// <summary>
    /// The 0.7 s delay lets camera movement finish before MapUI tries to show the cat tutorial.
    /// </summary>
    IEnumerator ShowCatTutorialLater() {
        yield return new WaitForSeconds(0.7f);

        MapUI.instance.TryShowCatTutorial();
    }
	
	/* INPUT */

    private void OnPress(bool isPressed) {
        // While the highlight overlay is active or locked, a press on a pillow other than the
        // current unlocked level is ignored completely. A press on empty map still animates
        // pillows but then stops before scrolling.
        Vector3 pos = Input.mousePosition;

        if (!Main.instance.pfevents.CheckMouseInput(pos)) return;

        Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(pos);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit)) {
            Pillow p = hit.transform.GetComponent<Pillow>();
            if (p != null) {
                if (HiderWithHighlightedAreaManager.Instance.IsActive || HiderWithHighlightedAreaManager.Instance.IsLock) {
                    if (p.level.dotID != UserData.instance.CurrentUnlockedLevel.id) {
                        return;
                    }
                }
            }
        }

        AnimatePillow(isPressed);

        if (HiderWithHighlightedAreaManager.Instance.IsActive || HiderWithHighlightedAreaManager.Instance.IsLock) return;

        if (isPressed) {
            OnPressDown();
        } else {
            OnPressUp();
        }
    }

    /// <summary>
    /// Raycasts from the pointer. Pressing a pillow grows it and remembers it; releasing it, or
    /// moving onto a different pillow or off all pillows, shrinks the remembered one back.
    /// </summary>
    private void AnimatePillow(bool isPressed) {
        Vector3 pos = Input.mousePosition;
        if (!Main.instance.pfevents.CheckMouseInput(pos)) return;

        Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(pos);
        RaycastHit hit;
        Pillow p = null;
        if (Physics.Raycast(ray, out hit)) p = hit.transform.GetComponent<Pillow>();

        if (p == null) {
            if (lastOverPillow != null) OnPillowOut(lastOverPillow);
            return;
        }

        if (lastOverPillow != null && lastOverPillow != p) OnPillowOut(lastOverPillow);

        if (isPressed) {
            lastOverPillow = p;

            OnPillowOver(p);
        }
        else {
            OnPillowOut(p);
        }
    }

    /// <summary>
    /// Each call adds a new TweenScale. The curve overshoots to 1.2, dips to 0.8 and settles at 1,
    /// so the scale bounces before reaching 1.5 within 0.15 s.
    /// </summary>
    private void OnPillowOver(Pillow pillow) {
        TweenScale ts = pillow.gameObject.AddComponent<TweenScale>();
        ts.animationCurve.AddKey(new Keyframe(0, 0));
        ts.animationCurve.AddKey(new Keyframe(0.333f, 1.2f));
        ts.animationCurve.AddKey(new Keyframe(0.666f, 0.8f));
        ts.animationCurve.AddKey(new Keyframe(1, 1));
        ts.from = pillow.transform.localScale;
        ts.to = new Vector3(1.5f, 1.5f, 1);
        ts.duration = 0.15f;
    }

    private void OnPillowOut(Pillow pillow) {
        TweenScale ts = pillow.gameObject.AddComponent<TweenScale>();
        ts.animationCurve.AddKey(new Keyframe(0, 0));
        ts.animationCurve.AddKey(new Keyframe(0.333f, 1.2f));
        ts.animationCurve.AddKey(new Keyframe(0.666f, 0.8f));
        ts.animationCurve.AddKey(new Keyframe(1, 1));
        ts.from = pillow.transform.localScale;
        ts.to = Vector3.one;
        ts.duration = 0.15f;
    }

    /// <summary>
    /// Moves the camera by the world-y distance between the press-down point and the pointer's
    /// current ray origin. Visibility is refreshed only when the camera has moved at least 5 units
    /// since the last refresh.
    /// </summary>
    private void OnDrag() {
        if (HiderWithHighlightedAreaManager.Instance.IsActive || HiderWithHighlightedAreaManager.Instance.IsLock) return;
        Vector3 pos = Input.mousePosition;
        if (!Main.instance.pfevents.CheckMouseInput(pos)) return;

        float mouseDelta = lastTouchY - mainCamera.GetComponent<Camera>().ScreenPointToRay(pos).GetPoint(0).y;
        float camY = MoveCamera(mouseDelta);

        if (lastCamY > (camY - 5) && lastCamY < (camY + 5)) return;
        lastCamY = camY;
        // Casts 100 units along +z from the camera position to find map colliders by their "map
        // #N" names.
        RaycastHit[] hits = Physics.RaycastAll(mainCamera.transform.localPosition, new Vector3(0, 0, 1), 100.0f);

        for(int i = 0; i < hits.Length; i++) {
            RaycastHit hit = hits[i];
            var name = hit.transform.name;
            if(name.Contains("map #")) {
                name = name.Replace("map #", string.Empty);
                // UpdateVisiblePillows does not use its order argument, so all three calls check
                // the same pillow list.
                UpdateVisiblePillows(Convert.ToInt32(name), GetCamRect());

                UpdateVisiblePillows(Convert.ToInt32(name) - 1, GetCamRect());
                UpdateVisiblePillows(Convert.ToInt32(name) + 1, GetCamRect());
            }
        }
    }

	private bool canShowPreviousMap;
	private bool canShowNextMap;

    /// <summary>
    /// Inertia: velocity falls linearly from scrollVelocity to 0 over inertialDuration, since Lerp
    /// clamps the phase to 1. Example: a 600/s fling, 0.5 s after release, gives 300/s, which moves
    /// the camera 2.5 units in a 1/60 s frame.
    /// </summary>
    protected override void Update() {
        base.Update();

        float phaseInertial = (Time.time - pressUpTime) / inertialDuration;

        float velocity = Mathf.Lerp(scrollVelocity, 0, phaseInertial);

        float camY = MoveCamera(velocity * Time.deltaTime * 0.5f);

        if (lastCamY == 0.0f) lastCamY = camY;
        // A full visibility pass runs only when the camera has drifted more than 250 units from
        // the last pass.
        if (lastCamY < (camY - 250) || lastCamY > (camY + 250)) {
            UpdateVisibleMaps();
            lastCamY = camY;
        }

        if (phaseInertial >= inertialDuration) scrollVelocity = 0;

		if (orientationChanged) {
			orientationChanged = false;

            MapUI.instance.TryShowChangeMapBtn(true, false, 0);
            MapUI.instance.TryShowChangeMapBtn(false, false, 0);
		}

        // Within 20 units of the bottom limit the previous-map button is offered; within 20 of the
        // top, the next-map button. Elsewhere both are hidden.
        if (camY < minY + 20) {
            if (!MapUI.instance.checkPreviousMapBtnActive() && canShowPreviousMap) {
                MapUI.instance.TryShowChangeMapBtn (false, true, GetNeededLevelOnMap (false));
            }
        } else if (camY >= maxY - 20) {
			if (canShowNextMap && !MapUI.instance.checkNextMapBtnActive()) {
                MapUI.instance.TryShowChangeMapBtn (true, true, GetNeededLevelOnMap (true));
			} 
		} else {
            if (MapUI.instance.checkNextMapBtnActive()) {
                MapUI.instance.TryShowChangeMapBtn (true, false, 0);
            } 
            if (MapUI.instance.checkPreviousMapBtnActive()) {
                MapUI.instance.TryShowChangeMapBtn (false, false, 0);
            }
		}

		// show next day notification
        if (UserData.instance.showNotificationWindow && UserData.instance.lastShowNotification != 0 && ((PFExtension.GetTimestamp() - UserData.instance.lastShowNotification) > PFExtension.secondsInDay)) {
            UserData.instance.lastShowNotification = PFExtension.GetTimestamp();
            this.Invoke(1.0f, WindowsManager.instance.ShowGameNotification);
        }
    }

	/// <summary>
	/// Looks at the neighbouring map (order ±1). If it holds the current unlocked level, that level
	/// is returned. Otherwise the result is the first level of its first zone when going forward,
	/// or the last level of its last zone when going back.
	/// </summary>
	private int GetNeededLevelOnMap(bool next)
	{
		bool haveLevel = false;

		List<ZoneLibItem> zones = new List<ZoneLibItem>();

		int id = -1;

		if (next) {
			id = 1;
		} 

		MapLibItem map = MapLibrary.instance.GetByOrder (toMapOrder + id);
		for (int i = 0; i < map.zones.Count; i++) {
			ZoneLibItem zone = ZoneLibrary.instance.GetItem (map.zones [i]);
			zones.Add (zone);
			if (zone.HasLevel(UserData.instance.CurrentUnlockedLevel.id)) {
				haveLevel = true;
				break;
			}
		}

		if (haveLevel) {
			return UserData.instance.CurrentUnlockedLevel.id;
		} else {
			if (next) {
				return zones [0].FirstLevel;
			} else {
				return zones [zones.Count - 1].LastLevel;
			}
		}
	}

    /// <summary>
    /// Culls pillows for each map collider found along the camera's axis.
    /// </summary>
    private void UpdateVisibleMaps() {
        RaycastHit[] hits = Physics.RaycastAll(mainCamera.transform.localPosition, new Vector3(0, 0, 1), 100.0f);

        for (int i = 0; i < hits.Length; i++) {
            RaycastHit hit = hits[i];
            var name = hit.transform.name;
            
            if (name.Contains("map #")) {
                name = name.Replace("map #", string.Empty);
                UpdateVisiblePillows(Convert.ToInt32(name), GetCamRect());
            }
        }
    }

    /// <summary>
    /// Stops any fling and records the press point in world y, screen y and time for OnDrag and
    /// OnPressUp.
    /// </summary>
    private void OnPressDown() {
        scrollVelocity = 0;
        Vector3 pos = Input.mousePosition;

        if (!Main.instance.pfevents.CheckMouseInput(pos)) return;

        lastTouchY =  mainCamera.GetComponent<Camera>().ScreenPointToRay(pos).GetPoint(0).y;
        pressDownY = Input.mousePosition.y;
        pressDownTime = Time.time;
    }

    /// <summary>
    /// A release at least 10 screen pixels from the press becomes a fling of dY/dT. Example: dY 120
    /// over 0.2 s gives 600; a positive value, from the finger moving down, scrolls the camera up.
    /// </summary>
    private void OnPressUp() {
        float dY = pressDownY - Input.mousePosition.y;

        if (Mathf.Abs(dY) >= 10f) {
            float dT = Time.time - pressDownTime;
            scrollVelocity = (int)dY / dT;
        }

        pressUpTime = Time.time;
    }

    /// <summary>
    /// A click is blocked while the overlay is up and the pillow is not the current level, or
    /// whenever a splash is showing. Otherwise it opens the pillow, slides the tutorial cat down
    /// and removes the overlay.
    /// </summary>
    private void OnClick() {
        RaycastHit hit;
        Vector3 pos = Input.mousePosition;

        if (!Main.instance.pfevents.CheckMouseInput(pos)) return;

        Ray ray = mainCamera.GetComponent<Camera>().ScreenPointToRay(pos);

        if (Physics.Raycast(ray, out hit)) {
            Pillow p = hit.transform.GetComponent<Pillow>();
            if (p != null) {
                if ((HiderWithHighlightedAreaManager.Instance.IsActive || HiderWithHighlightedAreaManager.Instance.IsLock) && p.level.dotID != UserData.instance.CurrentUnlockedLevel.id || GlobalSceneManager.instance.hasSplash) return;

                p.OnClick();
                MapUI.instance.TutorialCat.GetComponent<TutorialCatAnimationSlide>().SlideCatOnMapDown();
                HiderWithHighlightedAreaManager.Instance.Remove();
            }
        }
    }

    /// <summary>
    /// Bounds are recomputed on every call because zooming changes the screen extents. During a
    /// pinch zoom the camera is left in place and its y is returned.
    /// </summary>
    private float MoveCamera(float delta) {
        if (!TouchZoom.zoomPhase) {
            minY = bottomCamPos + mainCamera.ScreenExtents.height * 0.5f;
            maxY = topCamPos - mainCamera.ScreenExtents.height * 0.5f;

            Vector3 pos = mainCamera.transform.localPosition + new Vector3(0, delta, 0);

            pos.y = pos.y.ToLimited(minY, maxY);

            mainCamera.transform.localPosition = pos;

            return pos.y;
        }
        else {
            return mainCamera.transform.localPosition.y;
        }
    }

    /// <summary>
    /// Does nothing until the map object exists and is active, or while there are no pillows.
    /// </summary>
    private void UpdateVisiblePillows(int order, Rect camRect) {
        GameObject mapMC = null;

        if (mapOrder != null && mapOrder.Object != null) {
            mapMC = mapOrder.Object;
            if (!mapMC.gameObject.activeSelf) {
                return;
            }
        }
        else {
            return;
        }

        if (pillowOnMap.Count <= 0) {
            return;
        }

        foreach (var go in pillowOnMap) {
            UpdateVisiblePillow(go, camRect);
        }
    }

    /// <summary>
    /// Shows a pillow only while it lies vertically inside the camera rectangle.
    /// </summary>
    private void UpdateVisiblePillow(Pillow go, Rect camRect) {
        bool visible = CheckVisible(go.gameObject, camRect);

        if (visible) {
            go.gameObject.SetActive(true);
        }
        else {
            go.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Only y is tested, truncated to int, with strict bounds on both sides.
    /// </summary>
    private bool CheckVisible(GameObject go, Rect camRect) {
        int y = (int)go.transform.position.y;
        return camRect.yMax > y && camRect.yMin < y;
    }

    /// <summary>
    /// Height is twice the orthographic size, doubled again in portrait so culling covers more of
    /// the map. Example: size 384 in portrait gives a height of 1536.
    /// </summary>
    private Rect GetCamRect() {
        Rect camRect = new Rect();

        Vector3 cameraPos = mainCamera.GetComponent<tk2dCamera>().GetComponent<Camera>().transform.position;
        float height = 2 * mainCamera.GetComponent<Camera>().orthographicSize;
        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown) {
            height *= 2;
        }
        float width = height * mainCamera.GetComponent<Camera>().aspect;

        camRect.x = cameraPos.x - width * 0.5f;
        camRect.y = cameraPos.y - height * 0.5f;
        camRect.width = width;
        camRect.height = height;

        return camRect;
    }

    /// <summary>
    /// Returns when the level is on a map other than the loaded one. pillowOnMap is sorted in place
    /// by dotID, and the walk stops at the pillow with this level id; if none matches, the camera
    /// ends on the last pillow.
    /// </summary>
    public void ScrollToLevel(int levelId) {
        LevelLibItem levelLibItem = LevelLibrary.instance.GetItem(levelId);

        Debug.Log($"=--ScrollToLevel {levelLibItem.dotID} ( {levelLibItem.id}/{levelId} )");

        Vector3 cameraPos = mainCamera.transform.localPosition;

        int mapID = levelLibItem.globalMapID;
        int mapOrder = MapLibrary.instance.GetItem(mapID).order;

        if (mapOrder != toMapOrder) {
            return;
        }

        MapOrderData order = this.mapOrder;
        List<Pillow> pillowOfLevel = pillowOnMap;

        if (pillowOfLevel.Count > 0 && order != null) {
            pillowOfLevel.Sort((x, y) => x.level.dotID.CompareTo(y.level.dotID));

            foreach (Pillow p in pillowOfLevel) {
                cameraPos.x = p.transform.localPosition.x;
                cameraPos.y = p.transform.localPosition.y;

                if(p.level.id == levelId) {
                    break;
                }
            }

            cameraPos.y = cameraPos.y.ToLimited(minY, maxY);

            // A saved lastPosition wins over the pillow. Its y is re-clamped and stored back when
            // it was saved in another orientation.
            if (lastPosition != null)
            {
                if (lastPosition.mapOrientation != GlobalSceneManager.instance.screenOrientation)
                {
                    lastPosition.mapPosition = new Vector3(lastPosition.mapPosition.x, lastPosition.mapPosition.y.ToLimited(minY, maxY), lastPosition.mapPosition.z);
                }
                mainCamera.transform.localPosition = lastPosition.mapPosition;
            }
            else
            {
                mainCamera.transform.localPosition = cameraPos;
            }


            UpdateVisibleMaps();

            GlobalSceneManager.instance.HideSplash();
        }


    }

    /// <summary>
    /// Levels on maps with order 0 cannot be shown, so the walk steps back through ordinary dots
    /// until a level on a non-zero order is found. Example: dots 120 and 119 on order 0 and dot 118
    /// on order 5 scroll to dot 118.
    /// </summary>
    public void ScrollToCurrentLevel() {
        int levelId = GetCurrentLevel();

        int mapId = LevelLibrary.instance.GetItem(levelId).globalMapID;
        int mapOrder = MapLibrary.instance.GetItem(mapId).order;

        int mapDotID = LevelLibrary.instance.GetItem(levelId).dotID;
        int localMapID = 1;
        while (mapOrder == 0) {
            mapDotID--;
            LevelLibItem mapLevel = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, mapDotID);
            localMapID = mapLevel.globalMapID;
            int localOrder = MapLibrary.instance.GetItem(localMapID).order;
            if (localOrder != 0) {
                levelId = mapLevel.id;
                mapOrder = localOrder;
            }
        }
        ScrollToLevel(levelId);

        Debug.Log("last opened level id = " + UserData.instance.iLastLevelOpenedFromMap + "; current unlocked level id = " + UserData.instance.CurrentUnlockedLevel.dotID);
        // When the last level opened from the map lags behind the current unlocked one, the label
        // leapfrogs forward after a short delay.
        if (UserData.instance.iLastLevelOpenedFromMap < UserData.instance.CurrentUnlockedLevel.dotID) {
            Debug.Log(string.Format("levelid = {0}, lastOpenedLevelId = {1}", UserData.instance.CurrentUnlockedLevel.dotID, UserData.instance.iLastLevelOpenedFromMap));
            StartCoroutine(StartLeapfrogCoroutine());
        }
    }

    /// <summary>
    /// Returns the single loaded map whatever order is passed.
    /// </summary>
    public GameObject GetMapMovieClip(int currentBundleOrder) {
        return mapOrder.Object;
    }

    public List<Pillow> GetPillowsByMC(int order) {
        return pillowOnMap;
    }

    /// <summary>
    /// Cached so the wait object is not allocated on every leapfrog.
    /// </summary>
    WaitForSeconds leapFrogDelay = new WaitForSeconds(0.5f);

    private IEnumerator StartLeapfrogCoroutine() {
        yield return leapFrogDelay;
        StartLeapfroging();
    }

    /// <summary>
    /// Each call builds a new MapLeapfrog, which animates the current-level label through its
    /// Ballistics component.
    /// </summary>
    public void StartLeapfroging() {
        MapLeapfrog leapfrogController = new MapLeapfrog(this);

        Ballistics ballistics = currentLevelLabel.GetComponent<Ballistics>();

        leapfrogController.StartLeapfrog(ballistics);
    }

    /* KITTEN'S METHODS   */

    public Vector3 GetPillowWorldPosition(int levelId) {
        // Skips null entries and pillows without level data; Vector3.zero means no pillow matched.
        foreach (Pillow p in pillowOnMap) {
            if(p == null) continue;
            if(p.level == null) continue;
            if (p.level.id == levelId) {
                return p.transform.position;
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// An ordinary level at or past the design limit maps back to the last playable dot
    /// (level_design - 1). For a bonus level, if any required level id is greater than its own, the
    /// first required item is returned.
    /// </summary>
    private int GetCurrentLevel() {
        if (UserData.instance.CurrentUnlockedLevel.isUsualType && UserData.instance.CurrentUnlockedLevel.dotID >= Controls.instance.level_design) {
            LevelLibItem levelInDesign = LevelLibrary.instance.FindLevel(LevelLibItem.TYPE_USUAL, Controls.instance.level_design - 1);
            return levelInDesign.id;
        }

        if (UserData.instance.CurrentUnlockedLevel.isBonusType) {
            if (UserData.instance.CurrentUnlockedLevel.needs.GetLevelCompleteNeedItem().items.Where(item => item > UserData.instance.CurrentUnlockedLevel.id).Any()) {
                return UserData.instance.CurrentUnlockedLevel.needs.GetLevelCompleteNeedItem().items[0];
            }
            else {
                return UserData.instance.CurrentUnlockedLevel.id;
            }
        }

        return UserData.instance.CurrentUnlockedLevel.id;
    }

    /// <summary>
    /// Spawns the kitten as a child of the scene at the given local position and hands it any
    /// stored path.
    /// </summary>
    private void CreateKittenAndPath(Vector3 pillowPos) {
        GameObject kittenObject = Instantiate(kittenPrefab, transform, false);
        kittenObject.transform.localPosition = pillowPos;
        kitten = kittenObject.GetComponent<KittenAnimator>();

        if(UserData.instance.catchMe.KittenPath.Count > 0) {
            kitten.CreatePath(UserData.instance.catchMe.KittenPath);
        }
    }

    private KittenAnimator GetKitten() {
        return kitten;
    }

    /// <summary>
    /// Does nothing without pillows or during cooldown. A started chase whose target dot the player
    /// has already passed ends here: its end time is set and cooldown begins.
    /// </summary>
    private void FillKittenPath() {
        if(simplePillows.Count == 0 || UserData.instance.catchMe.IsCooldown) {
            return;
        }

        int curLevel = LevelLibrary.instance.GetItem(GetCurrentLevel()).dotID;
        if (UserData.instance.catchMe.TargetLevel > 0 && curLevel > UserData.instance.catchMe.TargetLevel && UserData.instance.catchMe.IsStarted) {
            UserData.instance.catchMe.ChaseEndTime = PFExtension.GetTimestamp();
            UserData.instance.catchMe.IsCooldown = true;
            return;
        }

        int currentIndex = simplePillows.FindIndex(x => x.level.dotID == curLevel);

        

        // A new path takes level_count pillows starting at the current dot. If the dot is not
        // found, the index is -1 and LINQ Skip(-1) starts from the first pillow.
        if (!UserData.instance.catchMe.IsStarted) {
            // create path

            List<Pillow> petList = simplePillows.Skip(currentIndex).Take(CatchMeManager.Instance.GetSettings().level_count).ToList();

            // check end of chapter
            if (petList.SingleOrDefault(x => x.level.dotID == Controls.instance.level_design) != null) {
                return;
            }

            foreach (Pillow pillow in petList) {
                if(!UserData.instance.catchMe.KittenPath.ContainsKey(pillow.level.dotID)) {
                    UserData.instance.catchMe.KittenPath.Add(pillow.level.dotID, pillow.transform.position);
                }

                if (pillow.Equals(petList.Last())) {
                    UserData.instance.catchMe.TargetLevel = pillow.level.dotID;
                }
            }

            // When the window falls short, the missing count extends the target. Example:
            // level_count 5 with only 3 pillows, last dot 40, gives target 42. If that stays below
            // the design limit, an extra point 40 units right at the top of the scroll range leads
            // the kitten off the map.
            if (petList.Count == CatchMeManager.Instance.GetSettings().level_count) {
                UserData.instance.catchMe.nextZoneContinue = false;
            }
            else if (petList.Last().level.dotID + (CatchMeManager.Instance.GetSettings().level_count - petList.Count) < Controls.instance.level_design) {
                UserData.instance.catchMe.nextZoneContinue = true;

                Pillow lastPillow = petList.Last();
                Vector3 pillowWorldPosition = lastPillow.transform.position;
                pillowWorldPosition += new Vector3(40, maxY + mainCamera.ScreenExtents.height * 0.5f - pillowWorldPosition.y, 0);
                UserData.instance.catchMe.KittenPath.Add(lastPillow.level.dotID + 1, pillowWorldPosition);

                UserData.instance.catchMe.TargetLevel = UserData.instance.catchMe.TargetLevel + (CatchMeManager.Instance.GetSettings().level_count - petList.Count);
            }
            else {
                UserData.instance.catchMe.TargetLevel = petList.Last().level.dotID + (CatchMeManager.Instance.GetSettings().level_count - petList.Count);
            }            
        }
    }

    /// <summary>
    /// Runs only while no kitten exists and no cooldown is active. A fresh path spawns the kitten
    /// at its lowest dot and marks the chase as started and needing to run. A chase already under
    /// way places the kitten on its target pillow if that pillow is on this map.
    /// </summary>
    public void CheckNeedCreateKittenAndPath() {
        if(kitten != null) {
            return;
        }

        if (!UserData.instance.catchMe.IsCooldown) {
            // start catchmanager

            if (!UserData.instance.catchMe.IsStarted) {
                if (UserData.instance.catchMe.KittenPath.Count == 0) { }
                else {
                    CreateKittenAndPath(UserData.instance.catchMe.KittenPath.OrderBy(x => x.Key).First().Value);
                    UserData.instance.catchMe.ChaseStartTime = PFExtension.GetTimestamp();

                    CatchMeManager.Instance.NeedToRun = true;

                    UserData.instance.catchMe.IsStarted = true;
                }
            }
            else {           
                if (pillowOnMap.Last().level.dotID >= UserData.instance.catchMe.TargetLevel) {
                    Pillow targetPillow = pillowOnMap.FirstOrDefault(item => item.level.dotID == UserData.instance.catchMe.TargetLevel);

                    if (targetPillow != null) {
                        CreateKittenAndPath(targetPillow.transform.localPosition);
                        CatchMeManager.Instance.NeedToRun = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only above the minimum level, after MapUI's call chain has finished. It rebuilds the
    /// path from scratch, refills LevelsLeft when it is 0, stops if the target reaches the design
    /// limit, and starts the kitten's run once.
    /// </summary>
    IEnumerator CreateKittenAndPathCoroutine() {
        if (UserData.instance.CurrentUnlockedLevel.dotID > CatchMeManager.Instance.GetSettings().level_min) {
            yield return new WaitUntil(() => MapUI.instance.callChain == null);

            UserData.instance.catchMe.KittenPath.Clear();
            if (UserData.instance.catchMe.LevelsLeft == 0) {
                UserData.instance.catchMe.LevelsLeft = CatchMeManager.Instance.GetSettings().level_count;
            }
            FillKittenPath();
            if (UserData.instance.catchMe.TargetLevel >= Controls.instance.level_design) {
                yield break;
            }
            CheckNeedCreateKittenAndPath();
            if (GetKitten() != null && !isRunStarted) {
                GetKitten().Run();
                isRunStarted = true;
            }
        }
    }
}
