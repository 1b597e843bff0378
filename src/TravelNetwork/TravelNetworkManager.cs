/*
 * Holds the routing state that the patches and the plugin share: the map/day snapshot, the
 * candidate list, the UID used as shuffle seed, and the current and next picks.
 * UpdateTravelLocations shuffles the list with that seed and then calls SetTravelLocation, which
 * picks entries by three-day rotation.
 */
using System.Collections.Generic;
using System.Linq;
using static AreaManager;

namespace TravelNetwork
{
    public class TravelNetworkManager
    {
        public WorldStateData worldStateData;
        public List<int> travelLocations;
        public string hostCharacterUID = "";
        public int rotationNumber = 0;
        public int travelLocation = 400;    // defaults to Harmattan as host id doesn't exist yet at first render
        public int nextTravelLocation = 400;
        /// <summary>
        /// TextSetterPatch writes this text into the dialogue; the plugin replaces it with the
        /// forecast line it builds.
        /// </summary>
        public string currentStatementCheck = "Yj942iDHldwX3f3hjmO2J4WBh";

        public TravelNetworkManager() { }
        public AreaManager.AreaEnum GetAreaEnum(int id)
        {
            return (AreaManager.AreaEnum)id;
        }

        public void SetTravelLocation()
        {

            // Days 1–2 give rotation 0, days 3–5 give 1, and days 6–8 give 2. nextTravelLocation
            // uses the following rotation.
            rotationNumber = (int)(Helpers.GetCurrentDayNumber() / 3f);

            travelLocation = Helpers.GetPseudoRandomItem(travelLocations, rotationNumber);

            nextTravelLocation = Helpers.GetPseudoRandomItem(travelLocations, rotationNumber + 1);
        }

        public void UpdateTravelLocations(List<int> locations)
        {
            // Shuffles the caller's list in place and stores that same list.
            locations.Shuffle(Helpers.GenerateSeedFromString(hostCharacterUID));
            travelLocations = locations;
            SetTravelLocation();
        }

        public void UpdateWorldStateData()
        {
            int dayInt = Helpers.GetCurrentDayNumber();
            int mapID = Helpers.GetCurrentMapID();

            SetWorldStateData(mapID, dayInt);
        }

        public void SetWorldStateData(int mapID, int dayInt)
        {
            worldStateData = new WorldStateData(mapID, dayInt);
        }
    }

    public struct WorldStateData
    {
        public int MapID { get; }
        public int DayInt { get; }

        public WorldStateData(int mapID, int dayInt)
        {
            this.MapID = mapID;
            this.DayInt = dayInt;
        }
    }
}
