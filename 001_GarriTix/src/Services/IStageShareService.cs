/*
 * Stage sharing contract: sharing video or polaroid bytes, a URL, or a file with a title and
 * message, checking Instagram support, and saving a file to the camera roll.
 */
using System.Threading.Tasks;

namespace GarriTix.Services
{
    public interface IStageShareService
    {
        void ShareVideo(byte[] videobytes);
        void SharePolaroid(byte[] imagebytes);
        bool InstagramSupport();
        Task Show(string title, string message, string filePath);
        Task ShareUrl(string url);
        void SaveToCameraRoll(string filePath);
    }
}
