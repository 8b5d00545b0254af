// Stand-in for the outside HIPAAUtilities.Database field-tree helpers of the setup windows.
using System;
using System.Windows.Forms;
using DynamicArrayNamespace;

namespace HIPAAUtilities.Database
{
    public static class SQLSetupUtil
    {
        public static void CheckSelectedFieldsInTree(RegistryUtil reg, string key, TreeView tree)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static DynamicArray CheckedNodesInArrays(TreeView tree)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static void SetRequired(TreeNode node)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static TreeNode AddNode(TreeNode parent, string key, string text = null, bool required = false)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static TreeNode AddDefaultNode(TreeNode parent, string key, string text)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static void SelectAll(TreeView tree)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static void SelectNone(TreeView tree)
        {
            throw new NotImplementedException("issue: [import]");
        }

        public static void SelectChildren(TreeViewEventArgs e)
        {
            throw new NotImplementedException("issue: [import]");
        }
    }
}
