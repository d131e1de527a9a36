using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using Keysight.Ccl.Api.UI.Scpi;
using Keysight.SA.AppCommon;

using Agilent.SA.InstInterfaces;
using Agilent.SA.Types;
using Agilent.Scpi.DynamicCommunication;

namespace Agilent.SA.Utils
{
    /// <summary>
    /// Utilities useful for building SCPI trees dynamically.
    /// </summary>
    public static class ScpiUtil
	{
		private const string AssertKey = "SCPI Tree Creation";
		private const string ArgExceptionMessageExistingString = "existing node '";

		public static TraceSwitch DebugTraceSwitch
		{
			get { return m_debug; }
		}

		/// <summary>
		/// Add extender to SA SCPI tree.
		/// </summary>
		/// <param name="saFactory"></param>
		/// <param name="extender">SCPI extender to add.</param>
		public static void AddScpiExtender(SAScpiFactory saFactory, ScpiExtender extender, string factoryName, string extenderName)
		{
			try
			{
				saFactory.AddScpiExtender(extender);
			}
			catch (Exception e)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("{0} in AddScpiExtender() while {1} adds {2} to SCPI tree", e.GetType().Name, factoryName, extenderName);

				// If error is about an existing SCPI node, try to partially dump the SCPI tree for troubleshooting purposes.
				if (e is ArgumentException && e.Message.Contains(ArgExceptionMessageExistingString))
				{
					// The text after "existing node '" up to the next quote is the node path, and
					// at least one character must come before that quote. Example: "... existing
					// node ':SENS:FREQ' ..." dumps the tree from ":SENS:FREQ".
					string remain = e.Message.Substring(e.Message.IndexOf(ArgExceptionMessageExistingString) + ArgExceptionMessageExistingString.Length);
					if (remain.IndexOf("'") > 0)
					{
						sb.AppendLine();
						string target = remain.Split(new char[] { '\'' }, StringSplitOptions.RemoveEmptyEntries)[0];
						sb.AppendLine("Error: " + e.Message);
						sb.AppendLine();
						sb.AppendLine("Partial SCPI Tree for '" + target + "':");
						// The dump is limited to 15 lines and two levels below the node.
						sb.Append(ScpiTreeToString(saFactory.ScpiTree, target, 15, 2));
					}
				}
				// The exception is not rethrown. The caller carries on, and the failure is
				// reported only through the assert.
				AssertUtil.DebugAssert(AssertKey, false, sb.ToString(), e.ToString());
			}
		}

		/// <summary>
		/// Formats a partial SCPI command tree starting at a specified node to a string. 
		/// </summary>
		/// <param name="scpiTree">SCPI tree to start at.</param>
		/// <param name="targetNode">Full command path of node to start at.  Empty string will format full SCPI tree.</param>
		/// <param name="maxEntries">Maximum number of commands to add, use 0 to include all.</param>
		/// <param name="depth">Current depth.</param>
		/// <returns>String of formatted commands.</returns>
		public static string ScpiTreeToString(ScpiTree scpiTree, string targetNode, int maxEntries, int depth)
		{
			List<string> lines = ScpiTreeToList(scpiTree, targetNode, maxEntries, depth);

			StringBuilder sb = new StringBuilder();
			foreach (string line in lines)
			{
				sb.AppendLine(line);
			}

			return sb.ToString();
		}

		public static List<string> ScpiTreeToList(ScpiTree scpiTree, string targetNodeName, int maxEntries, int depth)
		{
			List<string> nodeList = new List<string>();

			ScpiNode parentNode = scpiTree.FindNode(targetNodeName);
			// A missing node yields a single "NOT FOUND" line instead of an empty list.
			if (parentNode == null)
			{
				nodeList.Add(targetNodeName + " // NOT FOUND!");
				return nodeList;
			}

			string parentPath = string.Empty;
			// The parent path is rebuilt with leading colons so each line shows the full path.
			// "SENS:FREQ:CENT" gives ":SENS:FREQ", and the first line is that plus ":" and the
			// node text.
			List<string> path = ParsePath(targetNodeName);
			if (path != null && path.Count > 1)
			{
				StringBuilder sb = new StringBuilder();
				path.RemoveAt(path.Count - 1);
				foreach (string node in path)
				{
					sb.Append(":");
					sb.Append(node);
				}
				parentPath = sb.ToString();
			}
			
			AddNodeToScpiTreeList(parentPath, parentNode, nodeList, maxEntries, depth);

			return nodeList;
		}

		private static void AddNodeToScpiTreeList(string parentPath, ScpiNode node, List<string> nodeList, int maxEntries, int depth)
		{
			string path = parentPath + ":" + node.ToString();
			nodeList.Add(path);

			// depth counts the levels below this node still to list; at 0 only the node's own line
			// is added.
			if (depth > 0)
			{
				ScpiNodeCollection children = node.Children;
				int remaining = children.Count;
				foreach(ScpiNode child in children)
				{
					// maxEntries caps the total list length, not this node's share; 0 means no
					// cap.
					if (maxEntries > 0 && nodeList.Count >= maxEntries)
					{
						return;
					}
					
					int newMaxEntries = 0;
					// The remaining budget is split evenly over the children not yet visited.
					// Example: with maxEntries 15, one line already listed, 4 children and depth
					// 2, the first child gets (15 - 1) / 4 = 3. That is not below depth, so it
					// stays 3 and becomes the absolute cap 4. Each later child recomputes from the
					// lines listed by then.
					if (maxEntries > 0)
					{
						// Divide remaining nodes amongst the children.
						newMaxEntries = (maxEntries - nodeList.Count) / remaining;
						--remaining;
						if (newMaxEntries < 1)
						{
							newMaxEntries = 1; // don't eliminate children entirely
						}
						if (newMaxEntries < depth)
						{
							newMaxEntries = depth;  // try to include at least one of each depth level.
						}
						newMaxEntries += nodeList.Count;	// maxEntries is absolute, not relative to current
						if (newMaxEntries > maxEntries)
						{
							newMaxEntries = maxEntries;
						}
					}

					AddNodeToScpiTreeList(path, child, nodeList, newMaxEntries, depth - 1);
				}
			}
		}

		/// <summary>
		/// Find or create a specified node.
		/// </summary>
		/// <remarks>
		/// The first node represented by a simple name, and intermediate nodes can have a command or queries attached.
		/// </remarks>
		/// <param name="childPath">SCPI tree path to create.</param>
		/// <returns> SCPI child node.</returns>
		public static ScpiNode FindOrCreateChildNode(ScpiTree tree, string childPath)
		{
			// Starts from tree.Root, so childPath is relative to the root.
			return FindOrCreateChildNode(tree.Root, childPath);
		}

		/// <summary>
		/// Find or create a specified node.
		/// </summary>
		/// <remarks>
		/// The first node represented by a simple name, and intermediate nodes can have a command or queries attached.
		/// </remarks>
		/// <param name="parentNode"></param>
		/// <param name="childPath">SCPI tree path to create.</param>
		/// <returns> SCPI child node.</returns>
		public static ScpiNode FindOrCreateChildNode(ScpiNode parentNode, string childPath)
		{
			AssertUtil.DebugAssert(AssertKey, !string.IsNullOrEmpty(childPath), "FindOrCreateChildNode() childPath must not be null or empty", string.Empty);
			AssertUtil.DebugAssert(AssertKey, parentNode != null, "FindOrCreateChildNode() parentNode must not be null", string.Empty);

			// The whole path is tried first through FindChild, then level by level.
			ScpiNode childNode = parentNode.FindChild(childPath);
			if (childNode != null)
			{
				return childNode;
			}

			List<string> nameList = ParsePath(childPath);
			return FindOrCreateChildNode(parentNode, nameList);
		}

		private static ScpiNode FindOrCreateChildNode(ScpiNode parentNode, List<string> childNodeNameList)
		{
			StringBuilder sb = new StringBuilder();
			ScpiNode childNode = FindOrCreateChildNode(parentNode, childNodeNameList, sb);

			return childNode;
		}

		private static ScpiNode FindOrCreateChildNode(ScpiNode parentNode, List<string> childNodeNameList, StringBuilder sb)
		{
			ScpiNode childNode = null;

			try
			{
				AssertUtil.DebugAssert(AssertKey, childNodeNameList.Count > 0, "FindOrCreateChildNode(List<string>) list must not be emtpy", string.Empty);

				if (m_debug.TraceInfo)
				{
					// Append what we're trying to do, just for the initial call to ensure two TraceInfo events per created node.
					if (sb.Length == 0)
					{
						sb.Append("FindOrCreateChildNode(");
						for (int i = 0; i < childNodeNameList.Count; ++i)
						{
							if (i > 0)
							{
								sb.Append(":");
							}
							sb.Append(childNodeNameList[i]);
						}
						sb.Append(")");
					}
				}

				string childNodeName = childNodeNameList[0];
				// The list is consumed one level per call, which empties the caller's list.
				// Callers pass a fresh list from ParsePath.
				childNodeNameList.RemoveAt(0);

				// ParsePath has already removed spaces, so only '|' separates aliases here. The
				// first alias names a new node, and the rest become mnemonics.
				string[] names = childNodeName.Split(AliasSeparators, StringSplitOptions.RemoveEmptyEntries);
				childNode = FindDirectChildNode(parentNode, names);

				if (childNode == null)
				{
					childNode = new ScpiNode(names[0]);
					for (int i = 1; i < names.Length; ++i)
					{
						childNode.AddMnemonic(names[i]);
					}
					parentNode.AddChild(childNode);

					if (m_debug.TraceInfo)
					{
						sb.AppendLine();
						sb.Append("\tCreated node: ");
						sb.Append(childNodeName);
					}
				}
				else
				{
					if (m_debug.TraceVerbose)
					{
						sb.AppendLine();
						sb.Append("\tFound node: ");
						sb.Append(childNode.ToString());
					}
				}
			}
			catch (Exception e)
			{
				AssertUtil.DebugAssert(
					AssertKey,
					false,
					string.Format("{0} caught in ScpiUtil.FindOrCreateChildNode()", e.GetType().Name),
					e.ToString());
				// Any failure ends here with null after the assert, including an empty list, which
				// fails on the [0] access. Recursion stops and callers get null.
				return null;
			}
			
			// Recursion ends when the list is empty. Each level's node becomes the parent for the
			// next.
			if (childNodeNameList.Count == 0)
			{
				return childNode;
			}
			else
			{
				return FindOrCreateChildNode(childNode, childNodeNameList, sb);
			}
		}

		/// <summary>
		/// Find a specified node.
		/// </summary>
		/// <remarks>
		/// The first node represented by a simple name, and intermediate nodes can have a command or queries attached.
		/// </remarks>
		/// <param name="childPath">SCPI tree path to find.</param>
		/// <returns>SCPI child node, or null if not found.</returns>
		public static ScpiNode FindChildNoCreate(ScpiTree tree, string childPath)
		{
			return FindChildNoCreate(tree.Root, childPath);
		}
		
		/// <summary>
		/// Find a specified node.
		/// </summary>
		/// <remarks>
		/// The first node represented by a simple name, and intermediate nodes can have a command or queries attached.
		/// </remarks>
		/// <param name="parentNode">Place to start looking for the node.</param>
		/// <param name="childPath">SCPI tree relative path to find.</param>
		/// <returns>SCPI child node, or null if not found.</returns>
		public static ScpiNode FindChildNoCreate(ScpiNode parentNode, string childPath)
		{
			AssertUtil.DebugAssert(AssertKey, !string.IsNullOrEmpty(childPath), "FindChildNoCreate() childPath must not be null or empty", string.Empty);
			AssertUtil.DebugAssert(AssertKey, parentNode != null, "FindChildNoCreate() parentNode must not be null", string.Empty);

			ScpiNode childNode = parentNode.FindChild(childPath);
			if (childNode != null)
			{
				return childNode;
			}

			List<string> nameList = ParsePath(childPath);
			return FindChildNoCreate(parentNode, nameList);
		}

		private static ScpiNode FindChildNoCreate(ScpiNode parentNode, List<string> childNodeNameList)
		{
			StringBuilder sb = new StringBuilder();
			ScpiNode childNode = FindChildNoCreate(parentNode, childNodeNameList, sb);

			return childNode;
		}

		private static ScpiNode FindChildNoCreate(ScpiNode parentNode, List<string> childNodeNameList, StringBuilder sb)
		{
			ScpiNode childNode = null;

			try
			{
				AssertUtil.DebugAssert(AssertKey, childNodeNameList.Count > 0, "FindChildNoCreate(List<string>) list must not be emtpy", string.Empty);

				if (m_debug.TraceInfo)
				{
					// Append what we're trying to do, just for the initial call to ensure two TraceInfo events per created node.
					if (sb.Length == 0)
					{
						sb.Append("FindChildNoCreate(");
						for (int i = 0; i < childNodeNameList.Count; ++i)
						{
							if (i > 0)
							{
								sb.Append(":");
							}
							sb.Append(childNodeNameList[i]);
						}
						sb.Append(")");
					}
				}

				string childNodeName = childNodeNameList[0];
				childNodeNameList.RemoveAt(0);

				string[] names = childNodeName.Split(AliasSeparators, StringSplitOptions.RemoveEmptyEntries);
				childNode = FindDirectChildNode(parentNode, names);

				if (childNode == null)
				{
					if (m_debug.TraceInfo)
					{
						sb.AppendLine();
						sb.Append("\tMissing node: ");
						sb.Append(childNodeName);
					}

					// Stops at the first missing level without creating anything.
					return null;
				}
				else
				{
					if (m_debug.TraceVerbose)
					{
						sb.AppendLine();
						sb.Append("\tFound node: ");
						sb.Append(childNode.ToString());
					}
				}
			}
			catch (Exception e)
			{
				AssertUtil.DebugAssert(
					AssertKey,
					false,
					string.Format("{0} caught in ScpiUtil.FindChildNoCreate()", e.GetType().Name),
					e.ToString());
				return null;
			}
			
			if (childNodeNameList.Count == 0)
			{
				return childNode;
			}
			else
			{
				return FindChildNoCreate(childNode, childNodeNameList, sb);
			}
		}


		public static ScpiNode CreateOrUpdateNode(ScpiTree tree, string childPath, ScpiCommand command, ScpiQuery query)
		{
			return CreateOrUpdateNode(tree.Root, childPath, command, query);
		}
		/// <summary>
		/// Gets a command or query node for the specified relative path from the specified parent, creating if necessary.
		/// </summary>
		/// <remarks>
		/// <para>The child node is always created if it doesn't exist, and its command and query are updated</para>
		/// <para>If the node exists and has children they are preserved.</para>
		/// </remarks>
		/// <param name="parentNode">Place to start creating the path in the SCPI tree.</param>
		/// <param name="childPath">SCPI path to create or replace from the parent.</param>
		/// <param name="command">Command to use when creating or updating the parent node.</param>
		/// <param name="query">Query to use when creating or updating the parent node.</param>
		/// <returns>The created or updated node, or null if its parent nodes cannot be created.</returns>
		public static ScpiNode CreateOrUpdateNode(ScpiNode parentNode, string childPath, ScpiCommand command, ScpiQuery query)
		{
			AssertUtil.DebugAssert(AssertKey, !string.IsNullOrEmpty(childPath), "CreateOrUpdateNode() childPath must not be null or empty", string.Empty);
			AssertUtil.DebugAssert(AssertKey, parentNode != null, "CreateOrUpdateNode() parentNode must not be null", string.Empty);

			List<string> path = ParsePath(childPath);
			// The last element becomes the node carrying the command and query. The elements
			// before it are found or created as its parents.
			string name = path[path.Count - 1];

			ScpiNode oldChildParent = null;			
			path.RemoveAt(path.Count - 1);

			if (path.Count == 0)
			{
				// make command and query under specified node
				oldChildParent = parentNode;
			}
			else
			{
				// make command and query under new node
				oldChildParent = FindOrCreateChildNode(parentNode, path);
				if (oldChildParent == null)
				{
					return null;
				}
			}

			string[] names = name.Split(AliasSeparators, StringSplitOptions.RemoveEmptyEntries);
			// A new node is always built. An existing match is removed below, so the returned
			// instance differs from any node held before.
			ScpiNode newChildParent = new ScpiNode(names[0], command, query);

			for (int i = 1; i < names.Length; ++i)
			{
				newChildParent.AddMnemonic(names[i]);
			}

			ScpiNode oldChildNode = FindDirectChildNode(oldChildParent, names);
			if (oldChildNode != null)
			{
				// existing child node - move children to the new node
				List<ScpiNode> children = new List<ScpiNode>(oldChildNode.Children);
				int debugChildCount = children.Count;
				foreach (ScpiNode child in children)
				{
					oldChildNode.DeleteGrandchild(child);
					newChildParent.AddChild(child);
				}
				oldChildParent.DeleteGrandchild(oldChildNode);
			}

			oldChildParent.AddChild(newChildParent);

			return newChildParent;
		}


		/// <summary>
		/// Reads ScpiBwccEnabled from the PlatformDatabase table inside data.
		/// </summary>
		public static bool IsScpiBwccEnabled(IDataDictionary data)
		{
			var dictionary = data.SafeGet<System.Collections.Hashtable>("PlatformDatabase");
			return dictionary.SafeGet<bool>("ScpiBwccEnabled");
		}

		/// <summary>
		/// This helper method finds a child with the specified name only, it does not search grandchildren of any kind.
		/// </summary>
		/// <param name="parentNode">Node to start searching in.</param>
		/// <param name="childNodeNames">Direct children names to search for.</param>
		/// <returns>ScpiNode with matching name, or null if none found.</returns>
		private static ScpiNode FindDirectChildNode(ScpiNode parentNode, string[] childNodeNames)
		{
			AssertUtil.DebugAssert(AssertKey, childNodeNames != null && childNodeNames.Length > 0, "FindDirectChildNode() name must not be null or emtpy", string.Empty);
			AssertUtil.DebugAssert(AssertKey, parentNode != null, "FindDirectChildNode() parent node must not be null", string.Empty);

			// direct search is inefficient, but allows a complete nodes to match, including bracketed optional parts
			ScpiNode childNode = null;
			// Each alias is tried in turn, and the first match wins.
			foreach (string name in childNodeNames)
			{
				// Find direct child that EXACTLY matches search name, bracketed or not.
				childNode = parentNode.FindChild(name);
				if (childNode == null)
				{
					if (name.StartsWith("["))
					{
						// Check for non-bracketed name, because scpi extenders do it for [SENSe] and ":SENSe" both.
						string nonBracketedName = name.Replace("[", "").Replace("]", "");
						childNode = parentNode.FindChild(nonBracketedName);
					}
				}
				// first one found is good enough
				if (childNode != null)
				{
					break;
				}
			}

			return childNode;
		}

		/// <summary>
		/// Parse path and look for alias separators in node part of path.
		/// </summary>
		/// <param name="childPath">Node path.</param>
		/// <returns>List of node names.</returns>
		private static List<string> ParsePath(string childPath)
		{
			// support legacy style optional FORMat:[TRACe] now, redundant notation used more than once in old SCPI trees
			string path = childPath.Replace("[:", ":[").Replace(" ", "");

			// Splitting drops empty entries, so leading or doubled colons are ignored. Example:
			// ":FORMat[:TRACe]:DATA" becomes "FORMat", "[TRACe]", "DATA".
			string[] nodeNames = path.Split(NodeSeparators, StringSplitOptions.RemoveEmptyEntries);

			if (m_debug.TraceVerbose)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("ParsePath({0})", childPath);
				sb.AppendLine();
				sb.Append("\tParsed node names: ");
				for (int i = 0; i < nodeNames.Length; ++i)
				{
					if (i != 0)
					{
						sb.Append(", ");
					}
					sb.Append(nodeNames[i]);
				}
			}

			return new List<string>(nodeNames);
		}

        /// <summary>
		/// Debug trace switch, includes both TraceInfo for creation and TraceVerbose for searching.
		/// </summary>
        private static DiagTraceSwitch m_debug = new DiagTraceSwitch("ScpiUtil", "Control diagnostic output verbosity");

		/// <summary>
		/// Used for parsing out each node level in a node path.
		/// </summary>
		private static readonly char[] NodeSeparators = { ':' };

		/// <summary>
		/// Used for parsing out each node level in a node path.
		/// </summary>
		private static readonly char[] AliasSeparators = { '|', ' ' };

		/// <summary>
		/// Used for exception messages for existing SCPI nodes.
		/// </summary>
		private static readonly char[] ExceptionParseSeparators = { '\'', '|' };
	}
}
