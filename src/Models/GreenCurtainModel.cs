/*
 * Holds keying settings (threshold, blur size, key color, dark color) together with static
 * defaults that Reset copies back into an instance.
 */
namespace Zenvitor.ZenneVex.Models
{
    public class GreenCurtainModel
    {
        public static float DefultThreshhold
        {
            get;
        } = 0.25f;
        public static float DefultBlurSize
        {
            get;
        } = 0.81f;
        public static int DefultColor { get; set; } = 32768;

        public GreenCurtainModel()
        {
        }

        public float Threshhold
        {
            get;
            set;
        } = 0.81f;

        public float BlurSize
        {
            get;
            set;
        } = 0.01f;

        /// <summary>
        /// -1 at construction; Reset replaces it with DefultColor.
        /// </summary>
        public int Color
        {
            get;
            set;
        } = -1;

        public int DackColor
        {
            get;
            set;
        } = 0x488D04;

        /// <summary>
        /// Reset leaves DackColor unchanged.
        /// </summary>
        public void Reset()
        {
            Color = DefultColor;
            Threshhold = DefultThreshhold;
            BlurSize = DefultBlurSize;
        }
    }
}
