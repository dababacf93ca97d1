// Stand-in for the home server SDK's share listing: the home server is not on this machine. It
// lists the real folders under the server's share root and reports them in the Windows form that
// the tab compares paths in.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.HomeServer.SDK.Interop.v1
{
    public interface IShareInfo
    {
        String Name { get; }
        String Path { get; }
    }

    public class WHSInfoClass
    {
        private const String shareRoot = "D:\\shares";

        private class ShareInfo : IShareInfo
        {
            public String Name { get; set; }
            public String Path { get; set; }
        }

        public Array GetShareInfo()
        {
            List<IShareInfo> shares = new List<IShareInfo>();
            String root = shareRoot.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            if (Directory.Exists(root))
            {
                foreach (String dir in Directory.GetDirectories(root))
                {
                    String name = System.IO.Path.GetFileName(dir);
                    shares.Add(new ShareInfo { Name = name, Path = shareRoot + "\\" + name });
                }
            }
            return shares.ToArray();
        }
    }
}
