/*
 * Checks the update bookkeeping without the control: parsing of the pipe-separated update strings,
 * the filtering done by AllUpdatesManager.Reload for each mask, and the queue held by
 * CurrentUpdatesManager. Each test starts from an emptied registry and an empty queue. Device
 * profiles and the CM app update are written to the registry with the TestRegistry helpers, and
 * DevicesRegistry.Reload must run before anything reads them back. The Item helper builds queue
 * entries with fixed versions and a chosen group.
 */
using System.Linq;
using CmTray;
using Xunit;

namespace CmTray.Tests
{
    public class UpdatesTests
    {
        public UpdatesTests()
        {
            TestRegistry.Reset();
            CurrentUpdatesManager.Init();
        }

        static DevicesRegistry.UpdatingInfo Item(string strKey, UpdatesManager.UpdatingGroup nGroup)
        {
            // Fills the six fields name, flag, local version, server version, size and key, using
            // the key as the name as well; for example "eu" becomes "eu|1|1.0|2.0|10|eu". The
            // group is not part of the string and is set afterwards.
            DevicesRegistry.UpdatingInfo ui = DevicesRegistry.StringToUpdatingInfo(strKey + "|1|1.0|2.0|10|" + strKey);
            ui.nGroupId = (int)nGroup;
            return ui;
        }

        [Fact]
        public void StringToUpdatingInfoParsesSixFieldsOnly()
        {
            // Each field is trimmed, a flag of "0" reads as no update, and everything after the
            // fifth separator stays in the download key, so "a|b" is kept whole.
            DevicesRegistry.UpdatingInfo ui = DevicesRegistry.StringToUpdatingInfo(" Map |0| 1.0 |2.0| 1024 |a|b");
            Assert.Equal("Map", ui.strName);
            Assert.False(ui.bIsUpdate);
            Assert.Equal("1.0", ui.strLocalVer);
            Assert.Equal(1024, ui.nSize);
            Assert.Equal("a|b", ui.strDownloadKey);

            // An empty flag counts as an update and an empty size is accepted; fewer than six
            // fields leave the name null, and a size that is not a number throws FormatException.
            Assert.True(DevicesRegistry.StringToUpdatingInfo("Map||1.0|2.0||k").bIsUpdate);
            Assert.Null(DevicesRegistry.StringToUpdatingInfo("Map|1|1.0|2.0").strName);
            Assert.Throws<System.FormatException>(() => DevicesRegistry.StringToUpdatingInfo("Map|1|1.0|2.0|big|k"));
        }

        [Fact]
        public void ReloadListsOnlyTheMaskedGroupsThatHaveSomethingToGet()
        {
            // Device A is present with a firmware update, a free map already current with flag 0,
            // a flagged free map with no key, a flagged purchased map and a current one; device B
            // is absent and its firmware is current.
            TestRegistry.AddDevice("A", "SN1", "R500", 1, "Firmware|1|1.0|2.0|100|fw",
                new[] { "Europe|0|2.0|2.0|50|eu", "Nokey|1|1.0|2.0|50|" }, new[] { "Asia|1|0|1.0|70|as", "Owned|0|1.0|1.0|70|ow" });
            TestRegistry.AddDevice("B", "SN2", "R500", 0, "Firmware|1|2.0|2.0|100|same");
            TestRegistry.SetCmap("CM|1|1.0|1.1|10|cm");
            DevicesRegistry.Reload();

            AllUpdatesManager.Reload((int)(AllUpdatesManager.UpdateMask.ServerUpdatingMask | AllUpdatesManager.UpdateMask.DevicesUpdatingMask
                | AllUpdatesManager.UpdateMask.ServerPurchasableMask));
            // The result is firmware, then the purchased map, then the free map, then the CM app.
            // The keyless map, Owned with flag 0 and all of device B are left out.
            Assert.Equal(new[] { "fw", "as", "eu", "cm" }, AllUpdatesManager.oUpdates.Select(d => d.oUi.strDownloadKey));
            // The CM app entry belongs to no device, so its serial is empty.
            Assert.Equal("", AllUpdatesManager.oUpdates.Last().strSerialNo);

            // With only DevicesUpdatingMask the list narrows to Europe, which is listed even
            // though its flag is 0 and its versions match; a mask of 0 lists nothing.
            AllUpdatesManager.Reload((int)AllUpdatesManager.UpdateMask.DevicesUpdatingMask);
            Assert.Equal("eu", AllUpdatesManager.oUpdates.Single().oUi.strDownloadKey);
            AllUpdatesManager.Reload(0);
            Assert.Equal(0, AllUpdatesManager.Count());
        }

        [Fact]
        public void TheQueueStartsWithTheFirstOpenEntryNotDone()
        {
            // Entries are added as free map, purchased map, firmware and CM app; moving the
            // firmware to the top keeps the others in their order.
            CurrentUpdatesManager.Add("SN1", Item("eu", UpdatesManager.UpdatingGroup.DisplayableFreeMaps));
            CurrentUpdatesManager.Add("SN1", Item("as", UpdatesManager.UpdatingGroup.PurchasedMaps));
            CurrentUpdatesManager.Add("SN1", Item("fw", UpdatesManager.UpdatingGroup.PndFirmware));
            CurrentUpdatesManager.Add("", Item("cm", UpdatesManager.UpdatingGroup.CmApp));
            DevicesRegistry.UpdatingInfo ui;

            Assert.True(CurrentUpdatesManager.UpdatePndSoftwareItemToTop());
            Assert.Equal(new[] { "fw", "eu", "as", "cm" }, CurrentUpdatesManager.oUpdates.Select(d => d.oUi.strDownloadKey));
            // All four count as not installed right after being added.
            Assert.Equal(4, CurrentUpdatesManager.GetNotInstalledTaskCount());

            // Once fw is stopped and eu's install flag is closed, the first entry still open and
            // not done is the purchased map as.
            Assert.True(CurrentUpdatesManager.UpdateStatus("fw", UpdatesManager.UpdatingStatus.Stop));
            Assert.True(CurrentUpdatesManager.UpdateInstallOpen("eu", false));
            Assert.True(CurrentUpdatesManager.GetFirstNotInstalled(out ui));
            Assert.Equal("as", ui.strDownloadKey);

            // Moving cm to the top makes it the first candidate, because it is open and not done.
            Assert.True(CurrentUpdatesManager.UpdateItemToTop("cm"));
            Assert.True(CurrentUpdatesManager.GetFirstNotInstalled(out ui));
            Assert.Equal("cm", ui.strDownloadKey);
            Assert.Equal((int)UpdatesManager.UpdatingGroup.CmApp, CurrentUpdatesManager.GetGroupId("cm"));
            // GetGroupId returns the group as an int, or -1 for a key that is not in the queue.
            Assert.Equal(-1, CurrentUpdatesManager.GetGroupId("none"));

            CurrentUpdatesManager.ClearInstallStatusForNotPurchasedMap();
            // Closing as next leaves nothing to install, which shows that as is the one entry
            // still counted.
            Assert.Equal(1, CurrentUpdatesManager.GetNotInstalledTaskCount());
            CurrentUpdatesManager.UpdateInstallOpen("as", false);
            Assert.True(CurrentUpdatesManager.IsAllInstalled());
            Assert.False(CurrentUpdatesManager.GetFirstNotInstalled(out ui));
        }

        [Fact]
        public void UpdateItemAddsAClosedEntryOnlyWhenAsked()
        {
            DevicesRegistry.UpdatingInfo ui = Item("eu", UpdatesManager.UpdatingGroup.DisplayableFreeMaps);
            // With the add flag false an unknown key is ignored; with it true the entry is added
            // with the given status but is not counted as a task.
            CurrentUpdatesManager.UpdateItem(ui, UpdatesManager.UpdatingStatus.Downloading, false);
            Assert.False(CurrentUpdatesManager.IsExist("eu"));
            CurrentUpdatesManager.UpdateItem(ui, UpdatesManager.UpdatingStatus.Downloading, true);
            Assert.Equal(UpdatesManager.UpdatingStatus.Downloading, CurrentUpdatesManager.GetStatus("eu"));
            Assert.Equal(0, CurrentUpdatesManager.GetNotInstalledTaskCount());
        }
    
        [Fact]
        public void AnInstalledEntryClearsTheStoredUpdateOfItsGroup()
        {
            TestRegistry.AddDevice("a", "SN1", "R500", 1, "Firmware|1|1.0|2.0|100|fw", new[] { "Europe|1|1.0|2.0|50|eu" });
            TestRegistry.SetCmap("CM|1|1.0|1.1|10|cm");
            // SN1 becomes the default device, so installs apply to device a's stored profile.
            GlobalManager.strDefaultSerialNo = "SN1";
            CurrentUpdatesManager.Add("SN1", Item("fw", UpdatesManager.UpdatingGroup.PndFirmware));
            CurrentUpdatesManager.Add("SN1", Item("eu", UpdatesManager.UpdatingGroup.DisplayableFreeMaps));
            CurrentUpdatesManager.Add("", Item("cm", UpdatesManager.UpdatingGroup.CmApp));

            // After a reload, installing eu has removed the free map from the profile and left the
            // firmware entry as it was.
            Assert.True(CurrentUpdatesManager.UpdateInstalled("eu", false));
            DevicesRegistry.Reload();
            Assert.Empty(DevicesRegistry.DeviceProfiles[0].aFreeMaps);
            Assert.Equal("fw", DevicesRegistry.DeviceProfiles[0].oUiFirmware.strDownloadKey);

            // Marking the device's installed tasks clears the stored firmware update, and marking
            // cm installed clears the stored CM app update, so afterwards the queue counts as all
            // installed.
            CurrentUpdatesManager.SetInstalledTaskDeviceRelated();
            CurrentUpdatesManager.UpdateStatus("cm", UpdatesManager.UpdatingStatus.Installed);
            DevicesRegistry.Reload();
            Assert.Null(DevicesRegistry.DeviceProfiles[0].oUiFirmware.strDownloadKey);
            DevicesRegistry.UpdatingInfo ui;
            Assert.False(UpdatesRegistry.GetCmapUpdate(out ui));
            Assert.True(CurrentUpdatesManager.IsAllInstalled());
        }
    }
}
