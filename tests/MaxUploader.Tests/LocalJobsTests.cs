using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace MaxServer.Tests
{
    public class LocalJobsTests : AppDataTest
    {
        [Fact]
        public void CollectAndPack_ZipsEveryFileAndEmptiesUploadFile()
        {
            string source = NewFolder();
            File.WriteAllText(Path.Combine(source, "wood.jpg"), "wood");
            File.WriteAllText(Path.Combine(source, "stone.png"), "stone");

            File.WriteAllText(Uploader.GetSavePath(), "scene");
            Uploader.CopyImage(Path.Combine(source, "wood.jpg"));
            Uploader.CopyImage(Path.Combine(source, "stone.png"));
            Zip();

            using (var zip = new ZipFile(Uploader.getPath()))
            {
                var entries = zip.Cast<ZipEntry>().ToDictionary(e => e.Name, e => new StreamReader(zip.GetInputStream(e)).ReadToEnd());
                Assert.Equal(3, entries.Count);
                Assert.Equal("scene", entries["mainMax.max"]);
                Assert.Equal("wood", entries["wood.jpg"]);
                Assert.Equal("stone", entries["stone.png"]);
            }
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(AppData, "MaxUploadManager", "MaxSource", "UploadFile")));
            Assert.Equal(100, Uploader.getzip());
            Assert.True(Uploader.isZipSuccess());
            Assert.False(Uploader.isZipSuccess());
        }

        [Fact]
        public void ProjectName_RefusesEmptyAndSpaces()
        {
            Assert.False(Uploader.getProname(""));
            Assert.Equal("项目名称不能为空", Uploader.GetErrorMsg());
            Assert.False(Uploader.getProname("a b"));
            Assert.Equal("项目名称不能有空格", Uploader.GetErrorMsg());
            Assert.True(Uploader.getProname("house1"));
        }

        [Fact]
        public void LastLogin_IsFalseWithoutSavedLogin()
        {
            Assert.False(Uploader.readUserInfo());
        }

        [Fact]
        public void LogPath_AppendsToDriveE()
        {
            string current = Directory.GetCurrentDirectory();
            string folder = NewFolder();
            Directory.CreateDirectory(Path.Combine(folder, "E:"));
            Directory.SetCurrentDirectory(folder);
            try
            {
                Uploader.logPath("C:\\scenes\\a.max");
                Uploader.logPath("C:\\scenes\\b.max");
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
            Assert.Equal(new[] { "C:\\scenes\\a.max", "C:\\scenes\\b.max" }, File.ReadAllLines(Path.Combine(folder, "E:", "asd.txt")));
        }

        [Fact]
        public void ShowUrl_IsFalseForUnknownKey()
        {
            Assert.False(Uploader.showUrl("nothing0"));
        }
    }
}
