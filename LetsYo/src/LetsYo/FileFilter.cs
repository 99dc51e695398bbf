/*
 * Decides whether a file name counts as audio, video, image or any of these. The abstract base
 * declares the four checks, and DefaultFileFilter returns the nested MediaFileFilter. That
 * subclass passes the first three checks to LetsYoConfig and ORs their results for the fourth.
 */
namespace LetsYo
{
    public abstract class FileFilter
    {
        public abstract bool isAudioFile(string fname);
        public abstract bool isVideoFile(string fname);
        public abstract bool isImageFile(string fname);
        public abstract bool isMultimediaFile(string fname);

        /// <summary>
        /// The private constructor lets only nested types such as MediaFileFilter derive from this
        /// class.
        /// </summary>
        private FileFilter() { }

        public static FileFilter DefaultFileFilter()
        {
            return new MediaFileFilter();
        }

        public class MediaFileFilter : FileFilter
        {
            public override bool isAudioFile(string fname)
            {
                return LetsYoConfig.isSupportedAudioFile(fname);
            }
            public override bool isVideoFile(string fname)
            {
                return LetsYoConfig.isSupportedVideoFile(fname);
            }
            public override bool isImageFile(string fname)
            {
                return LetsYoConfig.isSupportedImageFile(fname);
            }
            public override bool isMultimediaFile(string fname)
            {
                return (isAudioFile(fname) || isVideoFile(fname) || isImageFile(fname));
            }
            
        }
    }
}
