// A small working replacement for NodeCanvas, the dialogue-graph library of the game's dialogues: graphs whose nodes
// keep their connections, and the dialogue node kinds that the plug-in reads and writes.
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public class Node
    {
        public List<Node> outConnections = new List<Node>();
        public List<Node> inConnections = new List<Node>();
    }

    public class Graph
    {
        public List<Node> _nodes = new List<Node>();

        public List<Node> allNodes
        {
            get { return _nodes; }
        }

        // connects source to target at the given places in their connections; -1 appends
        public void ConnectNodes(Node source, Node target, int sourceIndex, int targetIndex)
        {
            // Unlike NodeCanvas, this never refuses a link and stores nodes, not Connection
            // objects.
            source.outConnections.Insert(sourceIndex == -1 ? source.outConnections.Count : sourceIndex, target);
            target.inConnections.Insert(targetIndex == -1 ? target.inConnections.Count : targetIndex, source);
        }
    }
}

namespace NodeCanvas.DialogueTrees
{
    public class DialogueTree : Graph
    {
    }

    public class DialogueTreeExt : DialogueTree
    {
    }

    public class DTNode : Node
    {
    }

    public class SubDialogueTree : DTNode
    {
        public DialogueTree subTree;
    }

    public class StatementNodeExt : DTNode
    {
        public Statement statement;
    }

    public class Statement
    {
        public Statement(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class DialogueTreeController : MonoBehaviour
    {
        public DialogueTreeExt _graph;
    }
}
