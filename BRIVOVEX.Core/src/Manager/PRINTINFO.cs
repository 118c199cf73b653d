/*
 * Value type holding a print entry's internal name, display name and description, all set together
 * by its constructor.
 */
namespace BRIVOVEX.Core.Manager
{
    public struct PRINTINFO
    {
        public string Name;
        public string DisplayName;
        public string Description;

        public PRINTINFO(string Name, string DisplayName, string Description)
        {
            this.Name = Name;
            this.DisplayName = DisplayName;
            this.Description = Description;
        }
    }
}
