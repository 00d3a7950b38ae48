/*
 * Lets the user pick a folder from a tree of drives and directories that is built on demand, then
 * hands the folder's full path to the main window for a search. Page_Loaded lists the non-CD
 * drives as root nodes. Selecting a node that has no children reads its subdirectories from disk
 * and adds them. The path of any node is rebuilt by walking up through its parents' headers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO;

namespace Subtitle_Monster.pages
{
    /// <summary>
    /// Interaction logic for pageDirSelect.xaml
    /// </summary>
    public partial class pageDirSelect : Page
    {
        public pageDirSelect()
        {
            InitializeComponent();
        }

        private TreeViewItem addNewItem(string text)
        {
            TreeViewItem item = new TreeViewItem();

            item.Header = text;

            return item;
        }

        private  void ListDrives()
        {
            treeView.Items.Clear();

            DriveInfo[] allDrives = DriveInfo.GetDrives();

            foreach (DriveInfo d in allDrives)
            {
                if (d.DriveType != DriveType.CDRom)
                {
                    treeView.Items.Add(addNewItem(d.Name));
                }
            }
        }

        private static TreeViewItem CreateDirectoryNode(DirectoryInfo directoryInfo)
        {
            if (directoryInfo.Name.StartsWith("$"))
            {
                return null;
            }

            var directoryNode = new TreeViewItem { Header = directoryInfo.Name };

            foreach (var directory in directoryInfo.GetDirectories())
                directoryNode.Items.Add(CreateDirectoryNode(directory));

            return directoryNode;
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ListDrives();
        }

        /// <summary>
        /// Builds the path by walking from the selected node up to its root, adding a backslash
        /// only where a parent header lacks one: "docs" under "Users" under "C:\" gives
        /// "Users\docs", then "C:\Users\docs".
        /// </summary>
        private string GetListFullPath(TreeViewItem selItem)
        {
            string fullPath = (string)selItem.Header;

            while (selItem.Parent is TreeViewItem)
            {
                selItem = (TreeViewItem)selItem.Parent;

                string s = (string)selItem.Header;

                if (s.EndsWith("\\"))
                {
                    fullPath = s + fullPath;
                }
                else
                {
                    fullPath = s + "\\" + fullPath;
                }
            }

            return fullPath;
        }

        private void populateTreeDir(TreeViewItem selItem, string Dir)
        {
            // If reading the directory throws, for example on denied access or a drive that is not
            // ready, the node stays collapsed with whatever children were added before the
            // exception.
            try
            {
                DirectoryInfo di = new DirectoryInfo(Dir);

                foreach (DirectoryInfo d in di.GetDirectories())
                {
                    if(!d.Name.StartsWith("$"))
                        selItem.Items.Add(addNewItem(d.Name));
                }

                selItem.IsExpanded = true;
            }
            catch { }
        }

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem selItem = (TreeViewItem)e.NewValue;

            // Only childless nodes are filled, so each folder is normally read once; a folder with
            // no subfolders stays childless and is read again each time it is selected.
            if (selItem != null && !selItem.HasItems)
            {
                populateTreeDir(selItem, GetListFullPath(selItem));
            }
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            if (treeView.SelectedItem == null)
            {
                return;
            }

            // The cast assumes the page is hosted in MainWindow; the search path comes from the
            // same header walk that is used when expanding nodes.
            MainWindow window = (MainWindow)Window.GetWindow(this);

            window.loadMainFrame();

            window.StartFolderSearch(GetListFullPath((TreeViewItem)treeView.SelectedItem));
        }
    }
}
