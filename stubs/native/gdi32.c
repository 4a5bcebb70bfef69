/* Stand-in for gdi32.dll's GetDeviceCaps (libgdiplus, where Mono maps gdi32, lacks it):
   a nominal 1920 x 1080 pixel display of 508 x 286 mm at 96 pixels per inch. */
int GetDeviceCaps(void *hdc, int index)
{
    (void)hdc;
    switch (index)
    {
    case 4: return 508;   /* HORZSIZE */
    case 6: return 286;   /* VERTSIZE */
    case 8: return 1920;  /* HORZRES */
    case 10: return 1080; /* VERTRES */
    case 88:              /* LOGPIXELSX */
    case 90: return 96;   /* LOGPIXELSY */
    }
    return 0;
}
