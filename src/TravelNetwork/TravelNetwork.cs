#region 

using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using SideLoader;
using static AreaManager;

#endregion

namespace TravelNetwork
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class TravelNetworkPlugin : BaseUnityPlugin
    {
        // Base Plugin Info
        public const string GUID = "dratania.travelnetwork";
        public const string NAME = "Travel Network";
        public const string VERSION = "0.6.0";

        // Singleton instance
        public static TravelNetworkPlugin Instance { get; private set; }

        // Logger
        internal static ManualLogSource Log;
        public TravelNetworkManager manager;


        /// <summary>
        /// Instance and manager are assigned before PatchAll, because every patch reaches them
        /// through TravelNetworkPlugin.Instance.manager.
        /// </summary>
        internal void Awake()
        {
            // Setup the BepInEx logger
            Log = this.Logger;

            Instance = this;

            manager = new TravelNetworkManager();

            new Harmony(GUID).PatchAll();

            SL.OnGameplayResumedAfterLoading += OnGameplayResumedAfterLoading;
        }

        internal void OnGameplayResumedAfterLoading()
        {
            // Sets the shuffle seed from the first local character on each load, before the
            // forecast text is built.
            manager.hostCharacterUID = CharacterManager.Instance.GetFirstLocalCharacter().UID.ToString();

            manager.UpdateWorldStateData();
            // The forecast reads travelLocation and nextTravelLocation as last computed by a
            // destination refresh. Before any refresh, both are the default 400.
            UpdateDialogueToIncludeForecast();
        }

        private void UpdateDialogueToIncludeForecast()
        {
            int mapID = manager.worldStateData.MapID;

            // stem statement for all caravan traders
            string stemVal = "Sure, I can give you a lift, for a small fee. And you'll need to handle your own rations.";

            // these values indicate which dialogue context node the caravan trader statements are contained in for fast travel dialogue
            string sceneLocation = "";
            int subtreeNodeID = -1;
            int statementNodeID = -1;
            // Starts true. Only a map ID outside the listed ones clears it.
            bool found = true;

            // depending on base MapID, sets the caravan trader dialogue tree details, stored in Helpers.SwapDialogue, for editing in the next steps.
            if (mapID == 100) // Cierzo / The Hunter Wall
            {
                sceneLocation = "_SNPC/_Merchants/HumanSNPC_CaravanTrader/MerchantTemplate/NPC/ShopDialogue";
                subtreeNodeID = 4;
                statementNodeID = 2;
            }
            else if (mapID == 500) // Berg / Caldeira Forest
            {
                sceneLocation = "_SNPC/_Merchants/HumanSNPC_CaravanTrader/MerchantTemplate/NPC/ShopDialogue";
                subtreeNodeID = 4;
                statementNodeID = 2;
            }
            else if (mapID == 200) // Monsoon / Immaculate's Camp
            {
                sceneLocation = "_SNPC/CharactersToDesactivate/_Merchants/UNPC_CaravanTraderA/MerchantTemplate/NPC/ShopDialogue";
                subtreeNodeID = 4;
                statementNodeID = 2;
            }
            else if (mapID == 300) // Levant / Vendavel fortress
            {
                sceneLocation = "_SNPC/DisablingForHMQ4/_MerchantsHighPrices/UNPC_CaravanTraderA/MerchantTemplate/NPC/ShopDialogue";
                subtreeNodeID = 4;
                statementNodeID = 2;
            }
            else if (mapID == 400) // Harmattan / Jade Quarry
            {
                sceneLocation = "Interactions/NPCs/NPC_Minor/UNPC_CaravanTraderA/MerchantTemplate/NPC/ShopDialogue";
                subtreeNodeID = 4;
                statementNodeID = 2;
            } else if (mapID == 601) // Sirocco / The Sirocco
            {
                sceneLocation = "Interactions/NPCGestion/CaravanTrader/UNPC_CaravanTraderA/MerchantTemplate/NPC/ShopDialogue";
                subtreeNodeID = 4;
                statementNodeID = 2;
            } else
            {
                found = false;
            }


            // gets the stem val and makes the dialogue statement 
            string statement = stemVal;

            
            // An unlisted map announces the next destination. Map 400 also announces the following
            // rotation's destination. Every other listed map says it is heading back to Harmattan.
            if (!found)
            {
                // GetAreaFromMapID returns null when no area has this ID. The location IDs used
                // here must therefore exist in AreaManager.Areas.
                statement = statement + " I'm going to <color=#00CCFF><b>" + Helpers.GetAreaFromMapID(manager.travelLocation).DefaultName + "</b></color>.";
            } else if (mapID == 400) {
                statement = statement + " I'm going to <color=#00CCFF><b>" + Helpers.GetAreaFromMapID(manager.travelLocation).DefaultName + "</b></color>. Later, I will be travelling to <color=#00CCFF><b>" + Helpers.GetAreaFromMapID(manager.nextTravelLocation).DefaultName + "</b></color> in case that piques your interest.";
            } else
            {
                statement = statement + " I'm heading back to <color=#00CCFF><b>Harmattan</b></color>.";
            }

            // changes out the dialogue with new information
            Helpers.SwapDialogue(sceneLocation, subtreeNodeID, statementNodeID, statement);

            // Stored so TextSetterPatch can substitute this text when the stock line is shown.
            manager.currentStatementCheck = statement;
        }
    }

}
