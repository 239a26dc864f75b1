/*
 * Carries one release record for the version server, which the push dialog edits before upload.
 * The editable fields raise change notifications through BindableBase, while id, version, app_type
 * and file_path are plain properties. Members marked JsonIgnore stay out of Newtonsoft.Json
 * serialization, so the local zip path, the group list and IsValid stay inside the app. The
 * version constructor fills in version and name, and SetGroups prepares the group list.
 */
using JP_LPR_Server.Base;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace JP_LPR_Server.Models
{
    public class VersionModel : BindableBase
    {
        public int id { get; set; }

        private string _name = "";
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Each notifying setter passes its property name as a string literal, so renaming
                // a property means changing that literal too.
                OnPropertyChanged("name");
            }
        }

        public string version { get; set; }

        private string _release_note = "";
        public string release_note
        {
            get
            {
                return _release_note;
            }
            set
            {
                _release_note = value;
                OnPropertyChanged("release_note");
            }
        }

        private string _note = "";
        public string note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
                OnPropertyChanged("note");
            }
        }

        public int app_type { get; set; } = 5;

        private int _mandatory = 0;
        public int mandatory
        {
            get
            {
                return _mandatory;
            }
            set
            {
                _mandatory = value;
                OnPropertyChanged("mandatory");
            }
        }

        private string _mandatory_version = "";
        public string mandatory_version
        {
            get
            {
                return _mandatory_version;
            }
            set
            {
                _mandatory_version = value;
                OnPropertyChanged("mandatory_version");
            }
        }

        /// <summary>
        /// The default of 1 equals the id SetGroups gives its placeholder, so a new model points at
        /// that placeholder until a group is picked.
        /// </summary>
        private int _mandatory_group = 1;
        public int mandatory_group
        {
            get
            {
                return _mandatory_group;
            }
            set
            {
                _mandatory_group = value;
                OnPropertyChanged("mandatory_group");
            }
        }

        private string _command = "";
        public string command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
                OnPropertyChanged("command");
            }
        }

        /// <summary>
        /// MainViewModel fills this with the path the upload returns; unlike local_file_path, it is
        /// serialized.
        /// </summary>
        public string file_path { get; set; }

        [JsonIgnore]
        public string local_file_path { get; set; }

        [JsonIgnore]
        public List<GroupModel> groups { get; set; }

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                // False for null, empty or whitespace-only names.
                return !string.IsNullOrWhiteSpace(this.name);
            }
        }

        public VersionModel()
        {
        }

        public VersionModel(string version)
        {
            this.version = version;
            // The name becomes a fixed label followed by a space and the version.
            this.name = "Cross Sync " + version;
        }

        public void SetGroups(List<GroupModel> groups)
        {
            this.groups = groups;
            // The placeholder is inserted into the caller's own list, not a copy, so each call on
            // the same list adds another placeholder at index 0; a null list throws here.
            this.groups.Insert(0, new GroupModel() { id = 1, name = "--Select group--" });
        }
    }
}
