using UnityEngine;

namespace RENDABEX.i4MEETING.Interface
{
    /// <summary>
    /// A networked object that shows one asset of a meeting.
    /// </summary>
    public interface IAssetToBaseType
    {
        int AssetID { get; }

        string AssetMeetingID { get; }

        string AssetName { get; }

        string AssetURL { get; }

        string AssetCheckSum { get; }

        string AssetJsonString { get; set; }

        void LoadAsset(string assetJsonString);

        void UpdateAsset(string assetJsonString);
    }

    /// <summary>
    /// A networked object that shows a meeting's asset bundle.
    /// </summary>
    public interface IAssetBundleToBaseType
    {
        string AssetBundleID { get; }

        string AssetBundleJsonString { get; set; }

        void LoadAssetBundle(string assetBundleJsonString);
    }

    /// <summary>
    /// The objects a loaded asset owns besides its model.
    /// </summary>
    public interface IObjectList
    {
        void AddObject(GameObject gop);

        bool ContainsObject(string name);

        void DeleteAndRemoveAllObjects();
    }

    public delegate void RENDABEXProgressForObject(float progress);

    public delegate void RENDABEXProgressForObjectDone();

    /// <summary>
    /// A loader that reports its progress.
    /// </summary>
    public interface IProgressLoad
    {
        event RENDABEXProgressForObject onProgressForObject;

        event RENDABEXProgressForObjectDone onProgressForObjectDone;
    }
}
