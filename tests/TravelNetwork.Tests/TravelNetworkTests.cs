using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NodeCanvas.DialogueTrees;
using NodeCanvas.Framework;
using SideLoader;
using TravelNetwork;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The host's static state is shared, so these tests run one at a time (one class) and each starts from a fresh world.
public class TravelNetworkTests : IDisposable
{
    private const string GameLine = "Sure, I can give you a lift, for a small fee. And you’ll need to handle your own rations.";
    private const string HarmattanDialogue = "Interactions/NPCs/NPC_Minor/UNPC_CaravanTraderA/MerchantTemplate/NPC/ShopDialogue";
    private const string LevantDialogue = "_SNPC/DisablingForHMQ4/_MerchantsHighPrices/UNPC_CaravanTraderA/MerchantTemplate/NPC/ShopDialogue";
    private static readonly int[] AreaIDs = { 100, 101, 200, 201, 300, 301, 400, 401, 500, 501, 601, 602 };
    /// <summary>
    /// The one scene object that AddDialogue made; held so the next AddDialogue and Dispose can
    /// remove it, since GameObject.Find returns the first live match and a stale tree on the same
    /// path would shadow the new one.
    /// </summary>
    private GameObject dialogueObject;

    // BepInEx loads the plug-in once; a second load would apply every patch twice
    static TravelNetworkTests()
    {
        new GameObject("BepInEx_Manager").AddComponent<TravelNetworkPlugin>();
    }

    public TravelNetworkTests()
    {
        AreaManager.Instance = new AreaManager { Areas = AreaIDs.Select(id => new Area { ID = id, SceneName = "Scene" + id, DefaultName = "Area" + id }).ToArray() };
        CharacterManager.Instance = new CharacterManager();
        QuestEventManager.Instance = new QuestEventManager();
        StoreManager.Instance = new StoreManager();
        Global.RPCManager = new RPCManager();
        // Destinations keeps each scene's last refresh time, so an entry left by another test
        // would decide whether this test's refresh picks anew.
        MerchantFastTravel.Destinations.Clear();
        MerchantFastTravel.ShownTravelData = new List<TravelData>();
        MerchantFastTravel.LevantBlocked = false;
        PhotonNetwork.isNonMasterClientInRoom = false;
        EnvironmentConditions.GameTime = 0;
        // A fresh manager, so no host UID or destination chosen in an earlier test carries over.
        TravelNetworkPlugin.Instance.manager = new TravelNetworkManager();
    }

    public void Dispose()
    {
        GameObject.Destroy(dialogueObject);
    }

    private static TravelNetworkManager Manager
    {
        get { return TravelNetworkPlugin.Instance.manager; }
    }

    /// <summary>
    /// Returns the static shown list as it stands after the refresh; a later refresh may replace
    /// that list, so callers read it before refreshing again.
    /// </summary>
    private static List<TravelData> Refresh(int areaID, bool forceRefresh = false)
    {
        AreaManager.Instance.CurrentArea = Helpers.GetAreaFromMapID(areaID);
        new MerchantFastTravel().RefreshTravelDestinations(forceRefresh);
        return MerchantFastTravel.ShownTravelData;
    }

    private static void AddCharacter(string uid, CharacterManager.CharacterInstantiationTypes instantiationType)
    {
        CharacterManager.Instance.AddCharacter(new Character { UID = uid, InstantiationType = instantiationType });
    }

    // a trader's dialogue as the scene holds it: node 4 of its tree is the sub-tree with the given nodes
    private StatementNodeExt AddDialogue(string path, params Node[] subTreeNodes)
    {
        // Takes the previous tree out of the live list first, so Find on the same path reaches
        // this one.
        GameObject.Destroy(dialogueObject);
        DialogueTreeExt subTree = new DialogueTreeExt();
        subTree._nodes.AddRange(subTreeNodes);
        DialogueTreeExt tree = new DialogueTreeExt();
        tree._nodes.AddRange(new Node[] { new DTNode(), new DTNode(), new DTNode(), new DTNode(), new SubDialogueTree { subTree = subTree } });
        dialogueObject = new GameObject(path);
        dialogueObject.AddComponent<DialogueTreeController>()._graph = tree;
        // The first statement node passed in, or null when none was, so the caller can read its
        // text after a swap.
        return subTreeNodes.OfType<StatementNodeExt>().FirstOrDefault();
    }

    private static StatementNodeExt GameStatement()
    {
        return new StatementNodeExt { statement = new Statement(GameLine) };
    }

    /// <summary>
    /// Harmattan (400) is a town and 401 its wild area; each offers a single destination from 400's
    /// connections, costing 200 silver and 2 rations from the town and 40 silver and 1 ration from
    /// the wild.
    /// </summary>
    [Fact]
    public void TraderOffersTheManagersDestinationAtTownAndWildPrices()
    {
        TravelData fromTown = Refresh(400).Single();
        Assert.Contains(Manager.travelLocation, Helpers.TravelConnections(400));
        Assert.Equal((AreaManager.AreaEnum)Manager.travelLocation, fromTown.Destination);
        Assert.Equal((AreaManager.AreaEnum)400, fromTown.From);
        Assert.Equal((200, 2), (fromTown.SilverCost, fromTown.RationCost));

        TravelData fromWild = Refresh(401).Single();
        Assert.Equal((40, 1), (fromWild.SilverCost, fromWild.RationCost));
    }

    /// <summary>
    /// A Spawned character leaves the host UID empty; only a Loaded one sets it, and to the first
    /// player in the list ("FirstPlayer"), not to the loaded character itself.
    /// </summary>
    [Fact]
    public void OnlyALoadedCharacterSetsTheHostToTheFirstPlayer()
    {
        AddCharacter("FirstPlayer", CharacterManager.CharacterInstantiationTypes.Spawned);
        Assert.Equal("", Manager.hostCharacterUID);

        AddCharacter("SecondPlayer", CharacterManager.CharacterInstantiationTypes.Loaded);
        Assert.Equal("FirstPlayer", Manager.hostCharacterUID);
    }

    /// <summary>
    /// Node 2 of the sub-tree at node 4 gets the forecast with the current and next destinations'
    /// area names. In Levant the text ends with the literal name Harmattan, not an "Area" name from
    /// the world.
    /// </summary>
    [Fact]
    public void ResumingPlaySwapsTheTradersStatementForTheForecast()
    {
        AddCharacter("Host", CharacterManager.CharacterInstantiationTypes.Loaded);
        StatementNodeExt harmattanStatement = AddDialogue(HarmattanDialogue, new DTNode(), new DTNode(), GameStatement());
        Refresh(400);
        SL.OnGameplayResumedAfterLoading();
        Assert.Contains("going to <color=#00CCFF><b>Area" + Manager.travelLocation + "<", harmattanStatement.statement.text);
        Assert.Contains("travelling to <color=#00CCFF><b>Area" + Manager.nextTravelLocation + "<", harmattanStatement.statement.text);

        StatementNodeExt levantStatement = AddDialogue(LevantDialogue, new DTNode(), new DTNode(), GameStatement());
        AreaManager.Instance.CurrentArea = Helpers.GetAreaFromMapID(300);
        SL.OnGameplayResumedAfterLoading();
        Assert.EndsWith("heading back to <color=#00CCFF><b>Harmattan</b></color>.", levantStatement.statement.text);
    }

    /// <summary>
    /// Only a value equal to the game's line is replaced on assignment; any other text is stored
    /// unchanged.
    /// </summary>
    [Fact]
    public void TextShowsTheForecastInPlaceOfTheGameLineOnly()
    {
        AddCharacter("Host", CharacterManager.CharacterInstantiationTypes.Loaded);
        Refresh(401);
        SL.OnGameplayResumedAfterLoading();
        Text shownLine = new Text();
        shownLine.text = GameLine;
        Assert.EndsWith("going to <color=#00CCFF><b>Area" + Manager.travelLocation + "</b></color>.", shownLine.text);

        shownLine.text = "Safe travels.";
        Assert.Equal("Safe travels.", shownLine.text);
    }

    /// <summary>
    /// Calling ConnectTo twice adds the target to the tree once but inserts the connection both
    /// times. Seeds 5 and -5 over three items both give 300, and an empty list gives -1.
    /// </summary>
    [Fact]
    public void ConnectToAddsTheTargetOnceAndPickTravelConnectionPicksBySeed()
    {
        DialogueTree tree = new DialogueTree();
        DTNode source = new DTNode();
        DTNode target = new DTNode();
        tree.allNodes.Add(source);
        Assert.Same(target, source.ConnectTo(tree, target));
        source.ConnectTo(tree, target);
        Assert.Equal(new Node[] { source, target }, tree.allNodes);
        Assert.Equal(new Node[] { target, target }, source.outConnections);
        Assert.Equal(new Node[] { source, source }, target.inConnections);

        Assert.Equal(300, Helpers.PickTravelConnection(new List<int> { 100, 200, 300 }, 5));
        Assert.Equal(-1, Helpers.PickTravelConnection(new List<int>(), 5));
        Assert.Equal(300, Helpers.PickTravelConnection(new List<int> { 100, 200, 300 }, -5));
    }

    /// <summary>
    /// Hallowed Marsh's five connections come down to three either way: with Levant open and no
    /// quest events 300 and 601 drop out; with the three events and Levant blocked 100 and 500 drop
    /// out.
    /// </summary>
    [Fact]
    public void QuestEventsAndTheLevantCheckFilterTheConnections()
    {
        // Hallowed Marsh connects to 100, 500, 300, 400 and 601
        Refresh(201);
        Assert.Equal(new[] { 100, 400, 500 }, Manager.travelLocations.OrderBy(id => id));

        QuestEventManager.Instance.Events.UnionWith(new[] { "lDHL_XMS7kKEs0uOqrLQjw", "vW4sarzBGkalTwy_KhGI6A", "eYmZGb_BJ0qAtpcwrndhTg" });
        MerchantFastTravel.LevantBlocked = true;
        Refresh(201);
        Assert.Equal(new[] { 300, 400, 601 }, Manager.travelLocations.OrderBy(id => id));
    }

    /// <summary>
    /// Day d is hour (d-1)*24, so days 3 to 6 are hours 48 to 120. Days 3 to 5 share one pair, and
    /// on day 6 the destination becomes day 3's forecast and differs from day 3's own.
    /// </summary>
    [Fact]
    public void DestinationRotatesEveryThreeDaysAndForecastsTheNextBlock()
    {
        AddCharacter("Host", CharacterManager.CharacterInstantiationTypes.Loaded);
        List<(int, int)> byDay = new List<(int, int)>();
        for (int day = 3; day <= 6; day++)
        {
            EnvironmentConditions.GameTime = (day - 1) * 24;
            Refresh(401);
            byDay.Add((Manager.travelLocation, Manager.nextTravelLocation));
        }
        Assert.Single(byDay.Take(3).Distinct());
        Assert.Equal(byDay[0].Item2, byDay[3].Item1);
        Assert.NotEqual(byDay[0].Item1, byDay[3].Item1);
        Assert.Throws<ArgumentException>(() => Helpers.GetPseudoRandomItem(new List<int>(), 0));
    }

    /// <summary>
    /// 119 is 71 hours after 48, so the unforced refresh keeps the time 48 and the forced one
    /// stores 119. 191 is 72 hours after 119 and refreshes. 216 is day 10, only 25 hours later, yet
    /// the destination follows the rotation. A game route for the same pair is returned as the very
    /// object.
    /// </summary>
    [Fact]
    public void DestinationIsKeptFor72HoursUnlessForcedAndTheGamesRouteWins()
    {
        EnvironmentConditions.GameTime = 48;
        Refresh(400);
        EnvironmentConditions.GameTime = 119;
        Refresh(400);
        Assert.Equal(48f, MerchantFastTravel.Destinations["Scene400"].LastRefreshTime);
        Refresh(400, true);
        Assert.Equal(119f, MerchantFastTravel.Destinations["Scene400"].LastRefreshTime);
        EnvironmentConditions.GameTime = 191;
        Refresh(400);
        Assert.Equal(191f, MerchantFastTravel.Destinations["Scene400"].LastRefreshTime);
        // within 72 hours the rotation moves on (day 10), so the kept destination gives way to the new one
        EnvironmentConditions.GameTime = 216;
        TravelData rotated = Refresh(400).Single();
        Assert.Equal((AreaManager.AreaEnum)Manager.travelLocation, rotated.Destination);

        TravelData gameRoute = new TravelData { From = (AreaManager.AreaEnum)400, Destination = (AreaManager.AreaEnum)Manager.travelLocation, SilverCost = 150 };
        AreaManager.Instance.MerchantTravelData.Add(gameRoute);
        Assert.Same(gameRoute, Refresh(400).Single());
    }

    /// <summary>
    /// A non-master client gets nothing and stores no destination unless forced. Across the two
    /// refreshes exactly one request goes out. Harmattan opens only with DLC3 marked installed, and
    /// only away from Harmattan itself: true at 101 and false at 400.
    /// </summary>
    [Fact]
    public void NonMasterClientAsksTheMasterUnlessForcedAndHarmattanNeedsTheDlc()
    {
        PhotonNetwork.isNonMasterClientInRoom = true;
        Assert.Empty(Refresh(401));
        Assert.Empty(MerchantFastTravel.Destinations);
        Assert.Single(Refresh(401, true));
        Assert.Equal(1, Global.RPCManager.DestinationRequests);
        Assert.False(MerchantFastTravel.CanTravelToHarmattan);

        PhotonNetwork.isNonMasterClientInRoom = false;
        StoreManager.Instance.MarkInstalledForTest(OTWStoreAPI.DLCs.DLC3);
        Refresh(101);
        Assert.True(MerchantFastTravel.CanTravelToHarmattan);
        Refresh(400, true);
        Assert.False(MerchantFastTravel.CanTravelToHarmattan);
    }

    /// <summary>
    /// The plug-in's logger writes to Console, so output is redirected to read the log and restored
    /// in finally for the other tests. With no object at the path, nothing is logged.
    /// </summary>
    [Fact]
    public void SwapDialogueLeavesTheStatementAndLogsWhenTheTreeDoesNotFit()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Helpers.SwapDialogue(HarmattanDialogue, 4, 2, "Forecast");
            Assert.Equal("", log.ToString());

            // A sub-tree of two nodes has no node 2, so the statement stays and the range error is
            // logged.
            StatementNodeExt tooShort = AddDialogue(HarmattanDialogue, new DTNode(), GameStatement());
            Helpers.SwapDialogue(HarmattanDialogue, 4, 2, "Forecast");
            Assert.Equal(GameLine, tooShort.statement.text);
            Assert.Contains("Statement node ID is out of range.", log.ToString());

            // Node 2 exists but is a plain DTNode, so the statement at node 1 is left as it was.
            StatementNodeExt notAtNode2 = AddDialogue(HarmattanDialogue, new DTNode(), GameStatement(), new DTNode());
            Helpers.SwapDialogue(HarmattanDialogue, 4, 2, "Forecast");
            Assert.Equal(GameLine, notAtNode2.statement.text);
            Assert.Contains("Target node is not a StatementNode.", log.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
