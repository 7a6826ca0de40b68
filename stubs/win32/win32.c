/* Stand-in for Windows' gdi32.dll and user32.dll: the ten calls that MarkerToolCanvas makes to
   capture the desktop, done over X11. The desktop window is the root window of the display; a
   bitmap is a libgdiplus bitmap, which Mono's Bitmap.FromHbitmap takes as it is. */
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

/* From libgdiplus, which Mono's System.Drawing has already started. */
int GdipCreateBitmapFromScan0( int width, int height, int stride, int format, void *scan0, void **bitmap );
int GdipBitmapSetPixel( void *bitmap, int x, int y, unsigned int argb );
int GdipDisposeImage( void *image );
#define PixelFormat32bppARGB 0x0026200A

typedef struct { int left, top, right, bottom; } RECT;

/* A device context: the window it draws on, or for a memory DC the bitmap selected into it. */
typedef struct { Window window; void *object; } DC;

static Display *display;

void *GetDesktopWindow( void )
{
	if( display == NULL )
	{
		display = XOpenDisplay( NULL );
	}
	return (void *)DefaultRootWindow( display );
}

void *GetWindowDC( void *hWnd )
{
	DC *dc = calloc( 1, sizeof( DC ) );
	dc->window = (Window)hWnd;
	return dc;
}

void *ReleaseDC( void *hWnd, DC *hDC )
{
	free( hDC );
	return (void *)1;
}

void *GetWindowRect( void *hWnd, RECT *rect )
{
	XWindowAttributes attributes;
	if( !XGetWindowAttributes( display, (Window)hWnd, &attributes ) )
	{
		return NULL;
	}
	rect->left = attributes.x;
	rect->top = attributes.y;
	rect->right = attributes.x + attributes.width;
	rect->bottom = attributes.y + attributes.height;
	return (void *)1;
}

void *CreateCompatibleDC( DC *hDC )
{
	return calloc( 1, sizeof( DC ) );
}

int DeleteDC( DC *hDC )
{
	free( hDC );
	return 1;
}

void *CreateCompatibleBitmap( DC *hDC, int nWidth, int nHeight )
{
	void *bitmap = NULL;
	GdipCreateBitmapFromScan0( nWidth, nHeight, 0, PixelFormat32bppARGB, NULL, &bitmap );
	return bitmap;
}

int DeleteObject( void *hObject )
{
	return GdipDisposeImage( hObject ) == 0;
}

void *SelectObject( DC *hDC, void *hObject )
{
	void *previous = hDC->object;
	hDC->object = hObject;
	return previous;
}

/* Copies the source window's pixels into the bitmap selected into the destination; the only
   raster operation asked for is a plain copy. Pixels are taken as 24-bit RGB, the layout of a
   TrueColor display. */
int BitBlt( DC *hObject, int nXDest, int nYDest, int nWidth, int nHeight, DC *hObjectSource, int nXSrc, int nYSrc, int dwRop )
{
	XImage *image = XGetImage( display, hObjectSource->window, nXSrc, nYSrc, nWidth, nHeight, AllPlanes, ZPixmap );
	if( image == NULL )
	{
		return 0;
	}
	for( int y = 0; y < nHeight; y++ )
	{
		for( int x = 0; x < nWidth; x++ )
		{
			GdipBitmapSetPixel( hObject->object, nXDest + x, nYDest + y, 0xFF000000 | XGetPixel( image, x, y ) );
		}
	}
	XDestroyImage( image );
	return 1;
}
