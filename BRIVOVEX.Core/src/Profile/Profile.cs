/*
 * Plain data types for profiles. Profile holds one row's fields, and ProfileHierarchy pairs a
 * profile with its child nodes for tree display. ProfileIDToNameConverter lets WPF bindings show a
 * profile's name in place of its ID.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using BRIVOVEX.Core.DataManager;
using System.Globalization;

namespace BRIVOVEX.Core.Profile
{
    public class Profile
    {
        public long ProfileID { get; set; }
        public long? ParentProfileID { get; set; }
        public long ProfileTypeID { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsEnabled { get; set; }
        public long CreatedByUserID { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

    public class ProfileHierarchy
    {
        public Profile Profile { get; set; }
        public IEnumerable<ProfileHierarchy> Profiles { get; set; }

        /// <summary>
        /// Returns the ID, not the name, and needs Profile to be non-null.
        /// </summary>
        public override string ToString()
        {
            return this.Profile.ProfileID.ToString();
        }
    }

    [ValueConversion(typeof(long), typeof(string))]
    public class ProfileIDToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            long profileID;
            // Anything whose string form is not a long, such as null, empty or text, gives an
            // empty string; a value of 42 or "42" parses to 42 and goes on to the lookup.
            if (!long.TryParse(System.Convert.ToString(value), out profileID)) return "";
            dsdProfile data = Utility.Cache.GetProfileInfo(profileID, false);
            // An empty string is also returned when the lookup returns null or a dataset with no
            // profile rows.
            return (data == null || data.Profile.Count == 0) ? "" : data.Profile[0].Name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No value is converted back, so only source-to-target binding gives a result.
            return null;
        }
    }

}
