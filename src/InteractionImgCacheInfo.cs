/*
 * Pairs a UI image with a window handle and process id; Free clears just those two.
 */
using System;

using System.Windows;
using WindowsUI.comps;

public class InteractionImgCacheInfo
{
	public IntPtr mHwd = IntPtr.Zero;

	public int mPid = -1;

	public FrameworkElement dropInImg;

	public MoveableImage img;

	public int index = -1;

	public void Free()
	{
		mPid = -1;
		mHwd = IntPtr.Zero;
	}
}
