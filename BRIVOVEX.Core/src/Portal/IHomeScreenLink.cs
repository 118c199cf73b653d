/*
 * Describes a home screen link: its label, its order within a group, the group's name and order,
 * and whether it is displayed.
 */
namespace BRIVOVEX.Core.Portal
{
    public interface IHomeScreenLink
    {
        string MenuLabel { get; set; }
        int DisplayOrder { get; set; }
        string GroupName { get; set; }
        int GroupDisplayOrder { get; set; }
        bool IsDisplayed { get; set; }
    }
}
