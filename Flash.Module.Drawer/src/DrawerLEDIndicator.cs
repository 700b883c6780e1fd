/*
 * Binds one slot index to an illuminator so that drawer code can set that slot's LED colour or
 * shut it down.
 */
using Talbetra.Flash.Driver.Illuminator;

namespace Flash.Module.Drawer
{
    public class DrawerLEDIndicator
    {
        private readonly IIlluminator _illuminator;

        public DrawerLEDIndicator(IIlluminator illuminator, int slot)
        {
            _illuminator = illuminator;
            Slot = slot;
        }

        public int Slot { get; }

        /// <summary>
        /// The three bytes become a colour and are written straight to the illuminator.
        /// </summary>
        public void SetColor(byte red, byte green, byte blue) =>
            _illuminator.Color = LedColor.FromArgb(red, green, blue);

        public void Shutdown() => _illuminator.Shutdown();
    }
}
