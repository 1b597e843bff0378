/*
 * Replaces the caravan merchant's destination refresh, records the first loaded player's UID, and
 * swaps one line of UI text. On the host, or when forced, the prefix takes the fixed connection
 * list for the current area and drops entries gated by quest events and the Levant check.
 * TravelNetworkManager then shuffles that list with a seed from hostCharacterUID and picks one
 * entry per three-day rotation. The pick is cached per scene and turned into one TravelData.
 * RegisterPlayerPatch sets that seed, and TextSetterPatch shows the statement the plugin built.
 */
using HarmonyLib;
using NodeCanvas.DialogueTrees;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace TravelNetwork
{
    public class Patches
    {

        [HarmonyPatch(typeof(MerchantFastTravel))]
        [HarmonyPatch("RefreshTravelDestinations")]
        [HarmonyPatch(new Type[] { typeof(bool) })]
        public class InsertNewTravelDestinationPatch
        {
            // Harmony prefix that returns false, so the original method never runs and this body
            // must fill ___tmpCurrentTravelData, set m_travelToRegion and clear the refresh flag
            // itself. Triple-underscore parameters are the merchant's private fields passed by
            // ref, so assigning them changes the merchant.
            private static bool Prefix(MerchantFastTravel __instance, ref List<TravelData> ___tmpCurrentTravelData, ref AreaManager.AreaEnum ___m_currentAreaAssociatedCity, ref bool ___m_refreshRequired, bool _forceRefresh)
            {
                TravelNetworkPlugin.Instance.manager.UpdateWorldStateData();

                // Stays -1 when nothing is picked, and then no TravelData is added.
                int destinationID = -1;

                // Cleared on both branches, so a client that isn't forcing a refresh leaves with
                // an empty list.
                ___tmpCurrentTravelData.Clear();

                // Destinations are computed locally only by the master client, a player outside a
                // room, or a forced refresh.
                if (!PhotonNetwork.isNonMasterClientInRoom || _forceRefresh)
                {
                    __instance.m_travelToRegion.Clear();
                    Area currentArea = AreaManager.Instance.CurrentArea;
                    __instance.InCity = AreaManager.Instance.GetIsAreaTownOrCity(currentArea);


                    // sets the city contained within the region to me merchant's base city
                    if (__instance.InCierzoArea(currentArea))
                    {
                        // The region checks run in this order and the first match wins; the final
                        // else sets 552.
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(100);
                    }
                    else if (__instance.InBergArea(currentArea))
                    {
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(500);
                    }
                    else if (__instance.InLevantArea(currentArea))
                    {
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(300);
                    }
                    else if (__instance.InMonsoonArea(currentArea))
                    {
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(200);
                    }
                    else if (__instance.InHarmattanArea(currentArea))
                    {
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(400);
                    } 
                    else if (__instance.InNewSiroccoArea(currentArea))
                    {
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(601);
                    }
                    else
                    {
                        ___m_currentAreaAssociatedCity = (AreaManager.AreaEnum)(552);
                    }

                    // conditional to see if Harmattan can be travelled to. Sirocco island must be owned and harmattan not be the current location
                    MerchantFastTravel.CanTravelToHarmattan = StoreManager.Instance.IsDlcInstalled(OTWStoreAPI.DLCs.DLC3) && !__instance.InHarmattanArea(currentArea);

                    // gets possible destinations out of the list of location defined in Helpers
                    List<int> locations = Helpers.TravelConnections(currentArea.ID);


                    // TravelConnections returns a new list, so these removals don't alter its
                    // table. List.Remove on a missing ID does nothing, so the 601 check needs no
                    // Contains guard.
                    if (QuestEventManager.Instance.HasQuestEvent("lDHL_XMS7kKEs0uOqrLQjw") && locations.Contains(100))   // can Cierzo be travelled too
                    {
                        locations.Remove(100);
                    }
                    if (QuestEventManager.Instance.HasQuestEvent("vW4sarzBGkalTwy_KhGI6A") && locations.Contains(500))   // can berg be travelled to
                    {
                        locations.Remove(500);
                    }
                    if (!__instance.CheckIfLevantBlocked() && locations.Contains(300))   // can Levant be travelled to
                    {
                        locations.Remove(300);
                    }
                    if (!QuestEventManager.Instance.HasQuestEvent("eYmZGb_BJ0qAtpcwrndhTg"))
                    {
                        locations.Remove(601);
                    }
                    // Keeps the list non-empty, because GetPseudoRandomItem throws on an empty
                    // list.
                    if (locations.Count == 0) // for playing in all dlc zones. reverts to harmattan if nowhere can be reached with what is owned. 
                    {
                        locations.Add(400);
                    }
                    // updates all the locations in the  TravelNetworkManager class
                    TravelNetworkPlugin.Instance.manager.UpdateTravelLocations(locations);

                    // gets the main location out of the travelNetworkManager class
                    int travelLocation = TravelNetworkPlugin.Instance.manager.travelLocation;
                    // sets it as a fast travel node value
                    __instance.m_travelToRegion.Add(travelLocation);

                    // Below lines relate to the areas have different merchants for each location visited, but the caravan merchant remains the same
                    MerchantFastTravel.DestinationData destinationData;
                    // Cache keyed by scene name; destinationData stays null when the scene has no
                    // entry yet.
                    MerchantFastTravel.Destinations.TryGetValue(currentArea.SceneName, out destinationData);
                    // Re-picks when the scene has no entry, 72 or more game hours have passed, the
                    // refresh is forced, or the cached ID is no longer offered. Example: picked at
                    // GameTimeF 100, the entry is reused at 150 and re-picked at 172.
                    if (destinationData == null || EnvironmentConditions.GameTimeF - destinationData.LastRefreshTime >= 72f  || _forceRefresh || !__instance.m_travelToRegion.Contains(destinationData.DestinationID))
                    {
                        int destinationIndex = -1;
                        // m_travelToRegion was cleared and given one entry above, so index 0 is
                        // used and the cached ID becomes travelLocation.
                        if (__instance.m_travelToRegion.Count > 1)
                        {
                            destinationIndex = UnityEngine.Random.Range(0, __instance.m_travelToRegion.Count);
                        }
                        else if (__instance.m_travelToRegion.Count == 1)
                        {
                            destinationIndex = 0;
                        }
                        if (destinationData == null)
                        {
                            destinationData = new MerchantFastTravel.DestinationData();
                            // The new object is added before its fields are set; it is the same
                            // reference, so the assignments below land in the cache.
                            MerchantFastTravel.Destinations.Add(currentArea.SceneName, destinationData);
                        }
                        destinationData.LastRefreshTime = EnvironmentConditions.GameTimeF;
                        destinationData.DestinationID = ((destinationIndex != -1) ? __instance.m_travelToRegion[destinationIndex] : destinationIndex);
                        destinationID = destinationData.DestinationID;
                    } 
                    else if (__instance.m_travelToRegion.Contains(destinationData.DestinationID))
                    {
                        destinationID = destinationData.DestinationID;
                    }
                    if (destinationID != -1)
                    {
                        // Uses the game's own route data when it has any; otherwise a TravelData
                        // is built here.
                        TravelData travelData = AreaManager.Instance.GetMerchantTravelData(MerchantFastTravel.m_currentAreaAssociatedCity, (AreaManager.AreaEnum)destinationID);
                        if (travelData == null)
                        {
                            travelData = new TravelData();
                            travelData.From = TravelNetworkPlugin.Instance.manager.GetAreaEnum(currentArea.ID);
                            travelData.Destination = TravelNetworkPlugin.Instance.manager.GetAreaEnum(travelLocation);

                            // Town or city: 200 silver and 2 rations; elsewhere: 40 silver and 1
                            // ration.
                            if (__instance.InCity)
                            {
                                travelData.SilverCost = 200;
                                travelData.RationCost = 2;
                            }
                            else
                            {
                                travelData.SilverCost = 40;
                                travelData.RationCost = 1;
                            }
                        }
                        ___tmpCurrentTravelData.Add(travelData);
                    }

                    MerchantFastTravel.SyncTravelDestinations();
                }
                else
                {
                    // Other clients request the destination list over RPC instead.
                    Global.RPCManager.RequestMerchantFastTravelDestinations();
                }
                // Both branches end here, so the refresh is marked done and unregistered whether
                // or not it was computed locally.
                ___m_refreshRequired = false;
                __instance.UnregisterRefresh();

                return false;
            }
        }

        [HarmonyPatch(typeof(CharacterManager))]
        [HarmonyPatch("AddCharacter")]
        public class RegisterPlayerPatch
        {
            /// <summary>
            /// Runs after each added character. For loaded characters, the loop acts only at i = 0,
            /// storing the UID of the first PlayerCharacters entry as the shuffle seed. An empty
            /// PlayerCharacters leaves the seed unchanged.
            /// </summary>
            private static void Postfix(CharacterManager __instance, Character _char)
            {
                if (_char.InstantiationType == CharacterManager.CharacterInstantiationTypes.Loaded)
                {
                    for (int i = 0; i < __instance.PlayerCharacters.Count; i++)
                    {
                        if (i == 0)
                        {
                            Character playerCharacter = __instance.GetCharacter(__instance.PlayerCharacters.Values[i]);
                            string uid = playerCharacter.UID.ToString();
                            TravelNetworkPlugin.Instance.manager.hostCharacterUID = uid;
                        }
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Text), "text", MethodType.Setter)]
        static class TextSetterPatch
        {
            /// <summary>
            /// Runs after every Text.text assignment. When the text matches the trader's stock line
            /// exactly, including its apostrophe, m_Text is overwritten with the manager's
            /// statement. Writing the field rather than the property keeps this setter from running
            /// again.
            /// </summary>
            static void Postfix(Text __instance, ref string ___m_Text)
            {
                if (__instance.text != "Sure, I can give you a lift, for a small fee. And you’ll need to handle your own rations.")
                {
                    return;
                }
                ___m_Text = TravelNetworkPlugin.Instance.manager.currentStatementCheck;
            }
        }

    }
}
