using System;
using System.IO;
using System.Xml.Serialization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Xunit;

namespace VALVARIA.Tests
{
    public class Part004Tests
    {
        [Fact]
        public void LibraryConfigsRoundTripThroughTheConfigurationXml()
        {
            var configs = new LibraryConfigs<LibraryConfig>();
            configs.Add(new LibraryConfig { ID = Guid.NewGuid(), Name = "Crudes", FileName = "Crudes", FilePath = "libs", Access = 1, SourceID = 4 });
            var serializer = new XmlSerializer(typeof(LibraryConfigs<LibraryConfig>));
            var writer = new StringWriter();
            serializer.Serialize(writer, configs);

            var read = (LibraryConfigs<LibraryConfig>)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Single(read);
            Assert.Equal(configs[0].ID, read[0].ID);
            Assert.Equal(Path.Combine("libs", "Crudes.aal"), read[0].GetFullPath());
            Assert.False(read[0].CanChange());
            read[0].IsLoaded = true;
            Assert.True(read[0].CanChange());
            read[0].FileAttribute = 1;
            Assert.False(read[0].CanChange());
        }

        [Fact]
        public void OnlyTheCreatorGetsWriteAccess()
        {
            string mine = PrivilegeStringHelper.AddLocalCreator(null, ActiveDirectoryUtility.GetLocalUserString());
            string theirs = PrivilegeStringHelper.AddLocalCreator(null, "OTHERHOST\\someone");

            Assert.Equal(UserAccessType.ReadWrite, PrivilegeStringHelper.GetAccessType(mine));
            Assert.Equal(UserAccessType.ReadOnly, PrivilegeStringHelper.GetAccessType(theirs));
            Assert.Equal(UserAccessType.ReadOnly, PrivilegeStringHelper.GetAccessType(
                PrivilegeStringHelper.CreateCommoncialLibraryPrivilegeInformation("source", "seller")));
            Assert.Equal(UserAccessType.ReadWrite, PrivilegeStringHelper.GetAccessType(null));
        }

        [Fact]
        public void EveryoneMakesAUserAndRemovingUsersKeepsCreators()
        {
            string creator = ActiveDirectoryUtility.GetLocalUserString();
            string privilege = PrivilegeStringHelper.AddLocalCreator(null, creator);
            Assert.False(PrivilegeStringHelper.HasPrivilegeInformation(privilege));
            Assert.False(PrivilegeStringHelper.CurrentUserIsUser(privilege));

            privilege = PrivilegeStringHelper.AddEveryOne(privilege);
            Assert.True(PrivilegeStringHelper.HasPrivilegeInformation(privilege));
            Assert.True(PrivilegeStringHelper.CurrentUserIsUser(privilege));

            privilege = PrivilegeStringHelper.RemovePrivilegeInformation(privilege, creator);
            privilege = PrivilegeStringHelper.RemovePrivilegeInformation(privilege, string.Empty);
            Assert.False(PrivilegeStringHelper.CurrentUserIsUser(privilege));
            Assert.Equal(UserAccessType.ReadWrite, PrivilegeStringHelper.GetAccessType(privilege));
        }

        [Fact]
        public void ViewModelTreeFindsChildrenAndRefusesCharacterMatch()
        {
            var root = new VALVARIABasicViewModel { Type = "Root" };
            var branch = new VALVARIABasicViewModel { Type = "Branch", Parent = root };
            var leaf = new VALVARIABasicViewModel { Type = "Leaf", Parent = branch };
            root.Children.Add(branch);
            branch.Children.Add(leaf);

            Assert.Same(leaf, root.GetChildByType("Leaf"));
            Assert.Same(leaf, root.GetChildByUUID(leaf.DataId));
            Assert.Null(root.GetChildByType("Missing"));
            Assert.False(root.CanRunCommand("CharacterMatchCut", null));
            Assert.True(root.CanRunCommand("BuildData", null));
        }

        [Fact]
        public void PublishedEventReachesItsSubscriberUntilUnsubscribed()
        {
            IEventAggregator aggregator = new EventAggregator();
            int received = 0;
            Action<VALVARIACloseScreensEventArgs> handler = args => received += args.PaneNames.Count;
            aggregator.GetEvent<VALVARIACloseScreensEvent>().Subscribe(handler);

            var closing = new VALVARIACloseScreensEventArgs();
            closing.PaneNames.Add("Library1");
            aggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(closing);
            aggregator.GetEvent<VALVARIACloseScreensEvent>().Unsubscribe(handler);
            aggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(closing);

            Assert.Equal(1, received);
        }
    }
}
