// Stand-in for the outside HIPAAUtilities.Database field-tree helpers of the setup windows.
// A tree selection is stored as one field per ticked node, in tree order: value 1 the path of
// node names joined with '\' ("Group", "Group\Field" or "Field"), value 2 the node's caption.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DynamicArrayNamespace;

namespace HIPAAUtilities.Database
{
    public static class SQLSetupUtil
    {
        private const string PathSeparator = @"\";
        private const string DefaultValueTag = "DefaultValue";

        /// <summary>
        /// Ticks the nodes whose name path is listed in the stored selection under the key.
        /// </summary>
        public static void CheckSelectedFieldsInTree(RegistryUtil reg, string key, TreeView tree)
        {
            DynamicArray fields = reg.GetFieldInArray(key);
            if (fields == null)
            {
                return;
            }
            HashSet<string> paths = new HashSet<string>();
            for (int i = 1; i <= fields.Count(); i++)
            {
                paths.Add(fields.Value(i, 1).StringValue);
            }
            foreach (KeyValuePair<TreeNode, string> node in NodesInOrder(tree))
            {
                if (paths.Contains(node.Value) && !node.Key.Checked)
                {
                    node.Key.Checked = true;
                }
            }
        }

        /// <summary>
        /// The ticked nodes in tree order: value 1 the name path, value 2 the caption.
        /// </summary>
        public static DynamicArray CheckedNodesInArrays(TreeView tree)
        {
            DynamicArray result = new DynamicArray();
            int field = 1;
            foreach (KeyValuePair<TreeNode, string> node in NodesInOrder(tree))
            {
                if (node.Key.Checked)
                {
                    result.Value(field, 1).StringValue = node.Value;
                    result.Value(field, 2).StringValue = node.Key.Text;
                    field++;
                }
            }
            return result;
        }

        /// <summary>
        /// Marks a field as required: red text, which the setup windows test for.
        /// </summary>
        public static void SetRequired(TreeNode node)
        {
            node.ForeColor = Color.Red;
        }

        /// <summary>
        /// Adds a field under the parent with the key as name and the text (the key when none) as
        /// caption; a required field is marked red.
        /// </summary>
        public static TreeNode AddNode(TreeNode parent, string key, string text = null, bool required = false)
        {
            TreeNode node = parent.Nodes.Add(key, text ?? key);
            if (required)
            {
                SetRequired(node);
            }
            return node;
        }

        /// <summary>
        /// Adds a field that can be given a default code; its Tag says so.
        /// </summary>
        public static TreeNode AddDefaultNode(TreeNode parent, string key, string text)
        {
            TreeNode node = AddNode(parent, key, text);
            node.Tag = DefaultValueTag;
            return node;
        }

        /// <summary>
        /// Ticks every node of the tree.
        /// </summary>
        public static void SelectAll(TreeView tree)
        {
            SetAll(tree, true);
        }

        /// <summary>
        /// Unticks every node of the tree.
        /// </summary>
        public static void SelectNone(TreeView tree)
        {
            SetAll(tree, false);
        }

        /// <summary>
        /// Passes a tick the user gave a node on to all nodes under it. Ticks set from code come
        /// with TreeViewAction.Unknown and are not passed on, so the changes made here do not
        /// cascade again.
        /// </summary>
        public static void SelectChildren(TreeViewEventArgs e)
        {
            if (e.Action == TreeViewAction.Unknown || e.Node == null)
            {
                return;
            }
            foreach (TreeNode child in e.Node.Nodes)
            {
                SetChecked(child, e.Node.Checked);
            }
        }

        private static void SetAll(TreeView tree, bool value)
        {
            foreach (TreeNode node in tree.Nodes)
            {
                SetChecked(node, value);
            }
        }

        private static void SetChecked(TreeNode node, bool value)
        {
            if (node.Checked != value)
            {
                node.Checked = value;
            }
            foreach (TreeNode child in node.Nodes)
            {
                SetChecked(child, value);
            }
        }

        /// <summary>
        /// Every node, parents before their children, with its name path.
        /// </summary>
        private static IEnumerable<KeyValuePair<TreeNode, string>> NodesInOrder(TreeView tree)
        {
            Stack<KeyValuePair<TreeNode, string>> pending = new Stack<KeyValuePair<TreeNode, string>>();
            for (int i = tree.Nodes.Count - 1; i >= 0; i--)
            {
                pending.Push(new KeyValuePair<TreeNode, string>(tree.Nodes[i], tree.Nodes[i].Name));
            }
            while (pending.Count > 0)
            {
                KeyValuePair<TreeNode, string> node = pending.Pop();
                yield return node;
                for (int i = node.Key.Nodes.Count - 1; i >= 0; i--)
                {
                    TreeNode child = node.Key.Nodes[i];
                    pending.Push(new KeyValuePair<TreeNode, string>(child, node.Value + PathSeparator + child.Name));
                }
            }
        }
    }
}
