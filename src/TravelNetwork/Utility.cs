/*
 * Static helpers for routing and dialogue. Day and map queries read the game clock and the current
 * area. Shuffle and GetPseudoRandomItem give the manager a seeded order and a step-based pick, and
 * TravelConnections is the fixed table of reachable IDs. SwapDialogue walks a scene object's
 * dialogue tree down to a subtree and replaces one statement node, logging and stopping at the
 * first missing piece.
 */
using HarmonyLib;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TravelNetwork
{
    public static class Helpers
    {
        public static int GetCurrentDayNumber()
        {
            float totalTime = (float)EnvironmentConditions.GameTime;
            // GameTime counts hours and day 1 starts at hour 0. Example: GameTime 50 gives
            // floor(50/24) + 1 = 3.
            int dayNumber = Mathf.FloorToInt(totalTime / 24f) + 1;
            return dayNumber;
        }

        public static int GetCurrentMapID()
        {
            return AreaManager.Instance.CurrentArea.ID;
        }

        /// <summary>
        /// A null string throws here; hostCharacterUID defaults to an empty string, so a seed
        /// exists before any UID is recorded.
        /// </summary>
        public static int GenerateSeedFromString(string randomString)
        {
            return randomString.GetHashCode();
        }

        /// <summary>
        /// Fisher–Yates shuffle in place: each pass swaps position n with a random index from 0 to
        /// n. The same seed on the same list gives the same order.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list, int seed)
        {
            System.Random rng = new System.Random(seed);

            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Returns index (step × stepOffset) mod n. 1013 is prime, so the bump to 1014 happens only
        /// for n = 1013. Example: with n = 4, step 5 gives 5065 mod 4 = 1 and step 6 gives 2.
        /// Math.Abs turns a negative remainder from a negative step into a valid index.
        /// </summary>
        public static T GetPseudoRandomItem<T>(IReadOnlyList<T> list, int step)
        {
            int position = 0;

            if (list == null || list.Count == 0)
                throw new ArgumentException("List cannot be empty.", nameof(list));

            if (list.Count == 1)
                return list[0];

            int n = list.Count;

            int stepOffset = 1013;
            if (stepOffset % n == 0)
            {
                stepOffset += 1;
            }

            int idx = Math.Abs((position + step * stepOffset) % n);

            return list[idx];
        }

        public static int PickTravelConnection(List<int> connections, int seed)
        {
            if (connections.Count == 0)
            {
                return -1;
            }
            // Example: seed -7 with 3 items gives -7 % 3 = -1, so index 1. An empty list returns
            // -1.
            int index = Math.Abs(seed % connections.Count);
            return connections[index];
        }

        /// <summary>
        /// Returns a new list on every call, so callers may remove entries from it. IDs not listed
        /// fall through to the single entry 400.
        /// </summary>
        public static List<int> TravelConnections(int fromID)
        {
            List<int> connections = new();
            if (fromID == 100)
            {
                connections.Add(400);
            }
            else if (fromID == 101)
            {
                connections.Add(200);
                connections.Add(300);
                connections.Add(500);
                connections.Add(400);
                connections.Add(601);
            }
            else if (fromID == 200)
            {
                connections.Add(400);
            }
            else if (fromID == 201)
            {
                connections.Add(100);
                connections.Add(500);
                connections.Add(300);
                connections.Add(400);
                connections.Add(601);
            }
            else if (fromID == 500)
            {
                connections.Add(400);
            }
            else if (fromID == 501)
            {
                connections.Add(100);
                connections.Add(200);
                connections.Add(300);
                connections.Add(400);
                connections.Add(601);
            }
            else if (fromID == 300)
            {
                connections.Add(400);
            }
            else if (fromID == 301)
            {
                connections.Add(100);
                connections.Add(200);
                connections.Add(500);
                connections.Add(400);
                connections.Add(601);
            }
            else if (fromID == 400)
            {
                connections.Add(100);
                connections.Add(200);
                connections.Add(300);
                connections.Add(500);
                connections.Add(601);
            }
            else if (fromID == 401)
            {
                connections.Add(100);
                connections.Add(200);
                connections.Add(300);
                connections.Add(500);
                connections.Add(601);
            }
            else if (fromID == 601)
            {
                connections.Add(400);
            }
            else if (fromID == 602)
            {
                connections.Add(100);
                connections.Add(200);
                connections.Add(300);
                connections.Add(500);
                connections.Add(400);
            }
            else
            {
                connections.Add(400);
            }
            return connections;
        }

        public static void SwapDialogue(string sceneLocation, int subtreeNodeID, int statementNodeID, string newStatement)
        {
            // GameObject.Find takes a hierarchy path and finds only active objects; when nothing
            // matches, the method returns without logging.
            GameObject sceneLocationObject = GameObject.Find(sceneLocation);
            if (sceneLocationObject != null)
            {
                var treeController = sceneLocationObject.GetComponent<DialogueTreeController>();
                // When the controller component is missing, GetGraph returns null and the error
                // below is logged.
                var graph = GetGraph(treeController, subtreeNodeID);

                if (graph == null)
                {
                    TravelNetworkPlugin.Log.LogError("Graph is null.");
                    return;
                }

                if (graph._nodes.Count <= statementNodeID)
                {
                    TravelNetworkPlugin.Log.LogError("Statement node ID is out of range.");
                    return;
                }

                // The as-cast gives null for any other node type, which is reported below.
                var targetNode = graph._nodes[statementNodeID] as StatementNodeExt;

                if (targetNode == null)
                {
                    TravelNetworkPlugin.Log.LogError("Target node is not a StatementNode.");
                    return;
                }

                targetNode.statement = new Statement(newStatement);
                TravelNetworkPlugin.Log.LogMessage("Statement changed.");
            }
        }

        public static DialogueTreeExt GetGraph(DialogueTreeController controller, int subtreeNodeID)
        {
            if (controller == null)
            {
                return null;
            }
            var primaryGraph = controller._graph;
            var subGraph = GetSubFromPrimaryGraph(primaryGraph, subtreeNodeID);
            return subGraph;
        }

        public static AreaManager.AreaEnum GetAreaEnumFromMapID(int mapID)
        {
            return (AreaManager.AreaEnum)mapID;
        }

        /// <summary>
        /// Linear scan of all areas; returns null when no area has this ID.
        /// </summary>
        public static Area GetAreaFromMapID(int mapID)
        {
            Area[] mapAreas = AreaManager.Instance.Areas;
            foreach (var map in mapAreas)
            {
                if (map.ID == mapID)
                {
                    return map;
                }
            }
            return null;
        }

        public static DialogueTreeExt GetSubFromPrimaryGraph(DialogueTreeExt graph, int subtreeNodeID)
        {
            if (graph != null)
            {
                // The node at subtreeNodeID must be a SubDialogueTree, and its subTree must be a
                // DialogueTreeExt; otherwise the result is null.
                var node = graph._nodes[subtreeNodeID];
                if (node is null)
                {
                    TravelNetworkPlugin.Log.LogError("Subtree node not found or is not a SubDialogueTree.");
                    return null;
                }

                var subtreeNode = node as SubDialogueTree;

                if (subtreeNode is null)
                {
                    TravelNetworkPlugin.Log.LogError("SubDialogueTree is null.");
                    return null;
                }

                var subTreeExt = subtreeNode.subTree as DialogueTreeExt;
                return subTreeExt;
            } 
            return null;
        }

        /// <summary>
        /// Adds TargetNode to DT.allNodes only when it is absent, so repeated calls don't duplicate
        /// it, then connects the nodes. Returning TargetNode lets calls chain, as in
        /// a.ConnectTo(dt, b).ConnectTo(dt, c).
        /// </summary>
        public static DTNode ConnectTo(this DTNode sourceNode, DialogueTree DT, DTNode TargetNode, int sourceIndex = -1, int targetIndex = -1)
        {
            if (!DT.allNodes.Contains(TargetNode))
            {
                DT.allNodes.Add(TargetNode);
            }

            DT.ConnectNodes(sourceNode, TargetNode, sourceIndex, targetIndex);
            return TargetNode;
        }
    }
}
