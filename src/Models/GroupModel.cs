/*
 * Pairs a group's numeric id with its display name.
 */
namespace JP_LPR_Server.Models
{
    public class GroupModel
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
