/*
 * Holds one training image's full path and bare file name, plus a display status that starts as
 * "Aligning...".
 */
using System.IO;

namespace JP_LPR_Server.Models
{
    public class TrainImageModel
    {
        public string ImagePath { get; set; }
        public string ImageName { get; set; }

        public string Status { get; set; } = "Aligning...";

        public TrainImageModel()
        {
        }

        public TrainImageModel(string imgPath)
        {
            ImagePath = imgPath;
            // Only the last path segment is kept, so a/b/c.jpg gives c.jpg.
            ImageName = Path.GetFileName(imgPath);
        }
    }
}
