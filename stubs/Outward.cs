// Stand-in for the game Outward and its Photon networking: plain state that the host sets and the plug-in reads.
// There are no scenes, saves, network or store here.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class Area
{
    public int ID;
    public string SceneName;
    public string DefaultName;
}

public class TravelData
{
    public AreaManager.AreaEnum From;
    public AreaManager.AreaEnum Destination;
    public int SilverCost;
    public int RationCost;
}

public class AreaManager
{
    // the game's map ids, which the plug-in casts to it
    public enum AreaEnum
    {
    }

    private static readonly int[] townIDs = { 100, 200, 300, 400, 500, 601 };

    public static AreaManager Instance = new AreaManager();
    public Area[] Areas = new Area[0];
    public Area CurrentArea;
    // the game's own caravan routes
    public List<TravelData> MerchantTravelData = new List<TravelData>();

    public bool GetIsAreaTownOrCity(Area area)
    {
        return System.Array.IndexOf(townIDs, area.ID) != -1;
    }

    public TravelData GetMerchantTravelData(AreaEnum from, AreaEnum to)
    {
        return MerchantTravelData.Find(travelData => travelData.From == from && travelData.Destination == to);
    }
}

public class MerchantFastTravel
{
    public class DestinationData
    {
        public float LastRefreshTime;
        public int DestinationID;
    }

    public static Dictionary<string, DestinationData> Destinations = new Dictionary<string, DestinationData>();
    public static bool CanTravelToHarmattan;
    // whether the way to Levant is blocked; the host sets it
    public static bool LevantBlocked;
    // the list that the trader's travel menu shows
    public static List<TravelData> ShownTravelData = new List<TravelData>();
    private static List<TravelData> tmpCurrentTravelData = new List<TravelData>();
    public static AreaManager.AreaEnum m_currentAreaAssociatedCity;

    public List<int> m_travelToRegion = new List<int>();
    public bool InCity;
    public bool m_refreshRequired = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RefreshTravelDestinations(bool _forceRefresh)
    {
        // the game's own refresh, which the plug-in's prefix replaces
    }

    public bool InCierzoArea(Area area)
    {
        return InRegionOf(area, 100);
    }

    public bool InBergArea(Area area)
    {
        return InRegionOf(area, 500);
    }

    public bool InLevantArea(Area area)
    {
        return InRegionOf(area, 300);
    }

    public bool InMonsoonArea(Area area)
    {
        return InRegionOf(area, 200);
    }

    public bool InHarmattanArea(Area area)
    {
        return InRegionOf(area, 400);
    }

    public bool InNewSiroccoArea(Area area)
    {
        return InRegionOf(area, 601);
    }

    // an area is in a town's region when it shares the town's hundreds
    private static bool InRegionOf(Area area, int townID)
    {
        return area.ID / 100 == townID / 100;
    }

    public bool CheckIfLevantBlocked()
    {
        return LevantBlocked;
    }

    public void UnregisterRefresh()
    {
        // the game stops its timed refresh here; nothing is timed in the stand-in
    }

    public static void SyncTravelDestinations()
    {
        ShownTravelData = new List<TravelData>(tmpCurrentTravelData);
    }
}

public class CharacterManager
{
    public enum CharacterInstantiationTypes
    {
        Spawned,
        Loaded
    }

    public class CharacterList
    {
        public List<string> Values = new List<string>();

        public int Count
        {
            get { return Values.Count; }
        }
    }

    public static CharacterManager Instance = new CharacterManager();
    // the UIDs of the player characters, in the order added
    public CharacterList PlayerCharacters = new CharacterList();
    private readonly Dictionary<string, Character> characters = new Dictionary<string, Character>();

    // every character that the stand-in is given is a player's
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddCharacter(Character _char)
    {
        characters[_char.UID] = _char;
        PlayerCharacters.Values.Add(_char.UID);
    }

    public Character GetCharacter(string uid)
    {
        characters.TryGetValue(uid, out Character character);
        return character;
    }

    public Character GetFirstLocalCharacter()
    {
        return PlayerCharacters.Count > 0 ? characters[PlayerCharacters.Values[0]] : null;
    }
}

public class Character
{
    public string UID;
    public CharacterManager.CharacterInstantiationTypes InstantiationType;
}

public static class OTWStoreAPI
{
    public enum DLCs
    {
        DLC3
    }
}

// a purchase check: no DLC is installed here, and only a test's own call marks one installed
public class StoreManager
{
    public static StoreManager Instance = new StoreManager();
    private readonly HashSet<OTWStoreAPI.DLCs> installedForTest = new HashSet<OTWStoreAPI.DLCs>();

    public bool IsDlcInstalled(OTWStoreAPI.DLCs dlc)
    {
        return installedForTest.Contains(dlc);
    }

    public void MarkInstalledForTest(OTWStoreAPI.DLCs dlc)
    {
        installedForTest.Add(dlc);
    }
}

public class QuestEventManager
{
    public static QuestEventManager Instance = new QuestEventManager();
    // the quest events that the host has added
    public HashSet<string> Events = new HashSet<string>();

    public bool HasQuestEvent(string uid)
    {
        return Events.Contains(uid);
    }
}

public static class EnvironmentConditions
{
    // in-game hours
    public static double GameTime;

    public static float GameTimeF
    {
        get { return (float)GameTime; }
    }
}

public static class PhotonNetwork
{
    /// <summary>
    /// A plain field the host sets; in Photon it follows from the master client and the room.
    /// </summary>
    public static bool isNonMasterClientInRoom;
}

public static class Global
{
    public static RPCManager RPCManager = new RPCManager();
}

// no network here: it counts the requests that would go to the master client
public class RPCManager
{
    public int DestinationRequests;

    public void RequestMerchantFastTravelDestinations()
    {
        DestinationRequests++;
    }
}
