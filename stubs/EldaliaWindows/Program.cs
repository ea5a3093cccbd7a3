// Stand-in for the glasses' viewer (lib/EldaliaWindows.exe). The real viewer is a separate engine
// program that draws the chosen windows on the glasses; it is not rebuilt here. This one takes the
// same messages through the program's own NetMsgConnector, keeps the layout and the window placed
// at each position, prints them after each message, and runs until it is ended.
using System;
using System.Collections.Generic;
using System.Threading;

static class Program
{
    private static readonly object sLock = new object();
    private static int sLayout = -1;
    private static readonly SortedDictionary<int, CPutWindows> sPlaced = new SortedDictionary<int, CPutWindows>();

    static void Main()
    {
        NetMsgConnector.ins.RegEventCall(OnMsg);
        NetMsgConnector.ins.Init(NetType.UNITY);
        Console.WriteLine("viewer stand-in listening on port 39997");
        Thread.Sleep(Timeout.Infinite);
    }

    private static MsgInfoBase OnMsg(MsgInfoBase msg)
    {
        lock (sLock)
        {
            MsgInfoBase reply = null;
            if (msg is CModifyWindowType mode)
            {
                sLayout = mode.type;
                sPlaced.Clear();
                reply = new CDefaultResult { retCode = 0 };
            }
            else if (msg is CPutWindows put)
            {
                // A window stands at one position only.
                foreach (int position in new List<int>(sPlaced.Keys))
                {
                    if (sPlaced[position].mHwd == put.mHwd)
                    {
                        sPlaced.Remove(position);
                    }
                }
                sPlaced[put.position] = put;
                reply = new SPutWindowRes { retCode = 0 };
            }
            Console.WriteLine("layout " + sLayout);
            foreach (KeyValuePair<int, CPutWindows> placed in sPlaced)
            {
                Console.WriteLine("  position " + placed.Key + ": window " + placed.Value.mHwd + " of process " + placed.Value.mPid);
            }
            return reply;
        }
    }
}
