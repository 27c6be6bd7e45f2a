/*
 * A named group of sync items; groups nest through Children and give the cloud folder its
 * subfolders (see Extensions.GetDestinationPath).
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace FileClouder.Model
{
    public class ItemGroup : ObservableObject
    {
        private Guid _id = Guid.NewGuid();
        private string _name = string.Empty;
        private ObservableCollection<ItemGroup> _children = [];
        private ObservableCollection<SyncItem> _syncItems = [];

        public Guid ID { get => _id; set => Set(ref _id, value); }

        public string Name { get => _name; set => Set(ref _name, value); }

        public ObservableCollection<ItemGroup> Children { get => _children; set => Set(ref _children, value ?? []); }

        public ObservableCollection<SyncItem> SyncItems { get => _syncItems; set => Set(ref _syncItems, value ?? []); }
    }
}
