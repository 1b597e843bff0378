// The host's part, as the game and BepInEx play it: lays out the world on the stand-ins, loads the plug-in,
// and prints what the caravan trader then offers and says. Every result comes from the plug-in through its patches.
// dotnet run --project example -- <areaId> <day> [hostCharacterUID] [questEventUID ...]
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using SideLoader;
using TravelNetwork;
using UnityEngine;
using UnityEngine.UI;

// The line the plug-in replaces with its forecast; step 7 sets it on a Text.
const string GameLine = "Sure, I can give you a lift, for a small fee. And you’ll need to handle your own rations.";
Dictionary<int, string> areaNames = new Dictionary<int, string>
{
    { 100, "Cierzo" }, { 101, "Chersonese" }, { 200, "Monsoon" }, { 201, "Hallowed Marsh" },
    { 300, "Levant" }, { 301, "Abrassar" }, { 400, "Harmattan" }, { 401, "Antique Plateau" },
    { 500, "Berg" }, { 501, "Enmerkar Forest" }, { 601, "New Sirocco" }, { 602, "Caldera" }
};
// where each town's scene holds the caravan trader's dialogue
string merchants = "/MerchantTemplate/NPC/ShopDialogue";
Dictionary<int, string> traderDialogues = new Dictionary<int, string>
{
    { 100, "_SNPC/_Merchants/HumanSNPC_CaravanTrader" + merchants },
    { 500, "_SNPC/_Merchants/HumanSNPC_CaravanTrader" + merchants },
    { 200, "_SNPC/CharactersToDesactivate/_Merchants/UNPC_CaravanTraderA" + merchants },
    { 300, "_SNPC/DisablingForHMQ4/_MerchantsHighPrices/UNPC_CaravanTraderA" + merchants },
    { 400, "Interactions/NPCs/NPC_Minor/UNPC_CaravanTraderA" + merchants },
    { 601, "Interactions/NPCGestion/CaravanTrader/UNPC_CaravanTraderA" + merchants }
};
// The id must be a key of areaNames, since the output looks names up there.
if (args.Length < 2 || !areaNames.ContainsKey(int.Parse(args[0])))
{
    Console.WriteLine("usage: <areaId> <day> [hostCharacterUID] [questEventUID ...]; areas: " + string.Join(", ", areaNames.Keys));
    return 1;
}
int areaID = int.Parse(args[0]);

// 1. the world, the day and the quest events
AreaManager.Instance.Areas = areaNames.Select(pair => new Area { ID = pair.Key, SceneName = pair.Value, DefaultName = pair.Value }).ToArray();
AreaManager.Instance.CurrentArea = Array.Find(AreaManager.Instance.Areas, area => area.ID == areaID);
// Day 1 begins at hour 0, so day 3 gives GameTime 48.
EnvironmentConditions.GameTime = (int.Parse(args[1]) - 1) * 24.0;
// Arguments from the fourth on are quest event UIDs.
QuestEventManager.Instance.Events.UnionWith(args.Skip(3));

// 2. BepInEx loads the plug-in
new GameObject("BepInEx_Manager").AddComponent<TravelNetworkPlugin>();

// 3. the save loads the host character
CharacterManager.Instance.AddCharacter(new Character { UID = args.Length > 2 ? args[2] : "HostCharacter", InstantiationType = CharacterManager.CharacterInstantiationTypes.Loaded });

// 4. the scene: in a town, the caravan trader's dialogue, whose node 4 holds the sub-tree with the statement at node 2
StatementNodeExt statementNode = new StatementNodeExt { statement = new Statement(GameLine) };
// This must come before step 6, when the plug-in rewrites node 2 of the sub-tree at node 4.
if (traderDialogues.TryGetValue(areaID, out string dialoguePath))
{
    DialogueTreeExt subTree = new DialogueTreeExt();
    subTree._nodes.AddRange(new Node[] { new DTNode(), new DTNode(), statementNode });
    DialogueTreeExt tree = new DialogueTreeExt();
    // Plain nodes put the sub-tree at index 4, as they put the statement at index 2 above.
    tree._nodes.AddRange(new Node[] { new DTNode(), new DTNode(), new DTNode(), new DTNode(), new SubDialogueTree { subTree = subTree } });
    // The object is named by its scene path, which GameObject.Find matches.
    new GameObject(dialoguePath).AddComponent<DialogueTreeController>()._graph = tree;
}

// 5. the trader refreshes its destinations
new MerchantFastTravel().RefreshTravelDestinations(false);
foreach (TravelData travelData in MerchantFastTravel.ShownTravelData)
{
    // From and Destination hold map ids, so the casts give areaNames keys.
    Console.WriteLine("Destination: " + areaNames[(int)travelData.From] + " -> " + areaNames[(int)travelData.Destination] + ", " + travelData.SilverCost + " silver, " + travelData.RationCost + " rations");
}

// 6. play resumes
SL.OnGameplayResumedAfterLoading.Invoke();
// This is null outside the six towns, where no dialogue was built.
if (dialoguePath != null)
{
    Console.WriteLine("Trader's statement: " + statementNode.statement.text);
}

// 7. the dialogue window shows the game's line
Text shownLine = new GameObject("DialogueText").AddComponent<Text>();
shownLine.text = GameLine;
Console.WriteLine("Shown line: " + shownLine.text);
return 0;
