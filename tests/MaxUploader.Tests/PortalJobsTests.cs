using System.IO;
using System.Net;
using Xunit;

namespace MaxServer.Tests
{
    public class PortalJobsTests : PortalTest
    {
        [Fact]
        public void VersionCheck_AsksThePortal()
        {
            Assert.True(Uploader.init());
            Assert.True(Uploader.IsNeedUpData());
        }

        [Fact]
        public void ManualLogin_RefusesAndAccepts()
        {
            Uploader.username("alice");
            Assert.False(Uploader.Login("wrong"));
            Assert.Equal("wrong user name or password", Uploader.LoginFailMsg());
            Assert.False(Uploader.Login(""));
            Assert.Equal("未输入密码!", Uploader.LoginFailMsg());
            Uploader.username("");
            Assert.False(Uploader.Login("secret"));
            Assert.Equal("未输入用户名!", Uploader.LoginFailMsg());

            Uploader.username("alice");
            Assert.True(Uploader.Login("secret"));
            Assert.Equal("1000", Uploader.GetId());
            Assert.True(File.Exists(Path.Combine(AppData, "enui")));
            Uploader.username(MixedUser);
            Assert.True(Uploader.Login(MixedPassword));
        }

        [Fact]
        public void ManualLogin_WithoutConnectionGivesConnectionMessage()
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());
            Uploader.username("alice");
            Assert.False(Uploader.Login("secret"));
            Assert.Equal("服务器连接失败，请检查网络连接!", Uploader.LoginFailMsg());
        }

        [Fact]
        public void LastAndAutomaticLogin_UseTheSavedLogin()
        {
            Uploader.username(MixedUser);
            Assert.True(Uploader.Login(MixedPassword));
            Uploader.username("");
            Uploader.password("");
            Assert.True(Uploader.readUserInfo());
            Assert.Equal(MixedUser, Uploader.GetUserId());
            Assert.Equal(MixedPassword, Uploader.GetPassword());
            Assert.True(Uploader.automaticLogins());
        }

        [Fact]
        public void Upload_FinishesWithTheProjectPage()
        {
            LoginAsAlice();
            CollectAndZip("scene");
            Assert.True(Upload());
            Assert.Equal(100, Uploader.getpb());
            Assert.True(Uploader.getProname("house1"));
            Assert.True(Uploader.getH5Url());
            Assert.Equal("http://3d.modelportal.example/show/1", Uploader.H5Url());

            // The same bytes again: the portal has them, so nothing is PUT and the progress stays 0.
            Assert.True(Upload());
            Assert.Equal(0, Uploader.getpb());
            Assert.True(Uploader.getProname("house2"));
            Assert.True(Uploader.getH5Url());
            Assert.Equal("http://3d.modelportal.example/show/2", Uploader.H5Url());
        }

        [Fact]
        public void Finish_WithoutUploadGivesThePortalsMessage()
        {
            LoginAsAlice();
            CollectAndZip("never uploaded");
            Assert.True(Uploader.getProname("house1"));
            Assert.False(Uploader.getH5Url());
            Assert.Equal("no uploaded file with that md5 and size", Uploader.GetErrorMsg());
        }

        [Fact]
        public void History_ListsEveryPage()
        {
            LoginAsAlice();
            CollectAndZip("scene");
            Assert.True(Upload());
            foreach (string name in new[] { "a", "b", "R&D#c" })
            {
                Uploader.getProname(name);
                Assert.True(Uploader.getH5Url());
            }
            Assert.Equal(new[] { "a1", "b2", "R&D#c3" }, Uploader.getallurl());
        }

        [Fact]
        public void Ads_DownloadBothPictures()
        {
            string folder = NewFolder();
            Uploader.copyImages(folder);
            Assert.True(File.Exists(Path.Combine(folder, "advi.png")));
            Assert.True(File.Exists(Path.Combine(folder, "advis.png")));
        }
    }
}
