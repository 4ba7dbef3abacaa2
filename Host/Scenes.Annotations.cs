/*
 * Builds the media annotation objects in code instead of loading them from assets. The meeting UI
 * gets an XR_AnnotationManager. AnnotationTemplates makes one PrefabPatternSCO per annotation
 * type, each pairing the type with a template. Every template starts from PanelTemplate, which
 * returns the root together with the typed panel component and the content transform. Each type
 * then adds its own children under that content and fills the panel's members by name through Set,
 * which returns the component so calls chain. AddAnnotationNetworkTemplates needs the network
 * manager's spawnPrefabs to hold a sync manager already. The VR pointer helpers set up the event
 * system input and a controller's laser ray.
 */
using System.Collections.Generic;
using System.Linq;
using beldenia.XR_Input;
using beldenia.XR_MediaAnnotations;
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations.UI;
using beldenia.XR_MediaAnnotations.UI.Layout;
using Mirror;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Player.Common;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// The media annotations' objects: the annotation manager of the meeting scene, the panel
    /// templates of the annotation set (one per PrefabTypes value), the networked dummy that
    /// carries a presenter's state, and the VR pointer's input objects.
    /// </summary>
    public static partial class Scenes
    {
        #region Meeting

        static partial void AddToMeetingAnnotations(GameObject ui)
        {
            // The manager is placed under the meeting UI object given here.
            AddAnnotationManager(ui.transform);
        }

        /// <summary>The registry of the panels, in world-space display.</summary>
        public static XR_AnnotationManager AddAnnotationManager(Transform parent)
        {
            // The object is built inactive and switched on only after displayMode is set. Unity
            // calls Awake on a component added to an inactive object only when the object is
            // activated, so the manager starts with world-space display already set.
            GameObject go = Inactive("XR_AnnotationManager", parent);
            var manager = go.AddComponent<XR_AnnotationManager>().Set("displayMode", DisplayModes.WorldSpace);
            go.SetActive(true);
            return manager;
        }

        /// <summary>
        /// The annotation set: a template per PrefabTypes value. The set of a JSON test scene
        /// (TestStart) shows header and body texts with ScrollableText.
        /// </summary>
        public static PrefabSetSCO AnnotationTemplates(bool jsonScene = false)
        {
            // jsonScene changes only the RENDABEX_Scrollable_Text pattern. Every other type gets
            // the same template either way.
            var set = ScriptableObject.CreateInstance<PrefabSetSCO>();
            set.AnnotationPatterns = new[]
            {
                Pattern(PrefabTypes.RENDABEX_Scrollable_Text, jsonScene ? ScrollableTextTemplate() : ScrollableTextPanelTemplate()),
                Pattern(PrefabTypes.RENDABEX_Header_Text, HeaderTextTemplate()),
                Pattern(PrefabTypes.RENDABEX_Image, ImageTemplate()),
                Pattern(PrefabTypes.RENDABEX_Header_Audio, AudioTemplate()),
                Pattern(PrefabTypes.RENDABEX_Scrollable_Table, TableTemplate()),
                Pattern(PrefabTypes.RENDABEX_Signal, SignalTemplate()),
                Pattern(PrefabTypes.RENDABEX_Video, VideoTemplate()),
                Pattern(PrefabTypes.RENDABEX_Document, DocumentTemplate()),
            };
            return set;
        }

        private static PrefabPatternSCO Pattern(PrefabTypes type, GameObject template)
        {
            // Each call builds a fresh template, so every set owns its own objects.
            var pattern = ScriptableObject.CreateInstance<PrefabPatternSCO>();
            pattern.PrefabType = type;
            pattern.AnnotationPrefab = template;
            return pattern;
        }

        #endregion

        #region Network

        /// <summary>
        /// The dummy the annotation sync manager spawns per presenter panel: registered for
        /// spawning and set on the sync manager's template.
        /// </summary>
        public static void AddAnnotationNetworkTemplates(RENDABEXNetworkManager manager)
        {
            GameObject dummy = NetworkTemplate<RENDABEXAnnotationObj>("AnnotationDummie");
            // Tagged so it can be found by the AnnotationsObj tag.
            dummy.tag = "AnnotationsObj";
            // Added to spawnPrefabs so that clients can spawn the dummy when the server does.
            manager.spawnPrefabs.Add(dummy);
            // First throws InvalidOperationException if no spawn prefab has a
            // RENDABEXAnnotationsSyncManager. The sync manager prefab must therefore be registered
            // before this call. The dummy just added has no sync manager, so it is skipped.
            manager.spawnPrefabs.Select(p => p.GetComponent<RENDABEXAnnotationsSyncManager>())
                .First(m => m != null)
                .Set("annotationDummie", dummy);
        }

        #endregion

        #region VR pointer

        /// <summary>The VR input on the scene's event system: the input module reads VR_InputSystem.</summary>
        private static VR_InputSystem AddWorldSpaceInput(GameObject eventSystem)
        {
            // An existing EventSystem is reused. The input module and VR_InputSystem are added
            // each time this runs.
            if (eventSystem.GetComponent<EventSystem>() == null)
            {
                eventSystem.AddComponent<EventSystem>();
            }
            eventSystem.AddComponent<StandaloneInputModule>();
            return eventSystem.AddComponent<VR_InputSystem>();
        }

        /// <summary>
        /// The laser pointer on a controller: the ray against the layers of the world-space
        /// canvases and its beam. The scene's canvases are on the UI layer; an annotation panel's
        /// canvas is on layer 1 while it stands in the world (RENDABEXWorldToScreenCanvas puts it there).
        /// </summary>
        private static WorldSpaceInput AddVRPointer(Transform controller)
        {
            GameObject go = Inactive("VR_Pointer", controller);
            // 1 << 5 | 1 << 1 sets bits 5 and 1, the mask value 34, so the ray hits only layers 5
            // and 1.
            var input = go.AddComponent<WorldSpaceInput>().Set("uiLayerMask", (LayerMask)(1 << 5 | 1 << 1));
            var line = go.AddComponent<LineRenderer>();
            var gaze = Child(go.transform, "Gaze").AddComponent<SpriteRenderer>();
            // The ray's colours start as new, default gradients.
            go.AddComponent<VR_Pointer>()
                .Set("defaultDistance", 10f)
                .Set("lineRenderer", line)
                .Set("gazeSprite", gaze)
                .Set("rayOffColor", new Gradient())
                .Set("rayFocusColor", new Gradient());
            go.SetActive(true);
            return input;
        }

        #endregion

        #region Panel templates

        /// <summary>
        /// A panel: the component on the root; a world-space canvas (group, scaler, collider)
        /// whose first child holds the background image; the range with its trigger and the
        /// switch to full screen; the button that shows and hides the panel.
        /// </summary>
        private static GameObject PanelTemplate<T>(string name, out T panel, out Transform content) where T : BaseComponent
        {
            GameObject root = EngineLoop.NewPrefab(name);
            // The panel component sits on the root, and its members are filled once the objects
            // they point to exist.
            panel = root.AddComponent<T>();
            GameObject canvasObject = Child(root.transform, "Canvas");
            var canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            // The panel sizes its canvas in millimetres of its part (SetSize), so a unit of the canvas is a millimetre.
            canvasObject.transform.localScale = Vector3.one * 0.001f;
            var group = canvasObject.AddComponent<CanvasGroup>();
            canvasObject.AddComponent<CanvasScaler>();
            canvasObject.AddComponent<GraphicRaycaster>();
            var box = canvasObject.AddComponent<BoxCollider>();
            GameObject contentObject = Child(canvasObject.transform, "Content");
            // This Image is the background, and content is the parent under which each template
            // adds its own parts.
            contentObject.AddComponent<Image>();
            content = contentObject.transform;

            GameObject range = Child(root.transform, "Range");
            // A trigger collider that marks the range around the panel, with
            // RENDABEXColliderTrigger and RENDABEXWorldToScreenCanvas on the same object.
            var rangeBox = range.AddComponent<BoxCollider>();
            rangeBox.isTrigger = true;
            range.AddComponent<RENDABEXColliderTrigger>();
            var toScreen = range.AddComponent<RENDABEXWorldToScreenCanvas>();
            // The switch to full screen acts on the whole panel root.
            toScreen.root = root;

            // On a canvas of its own, so that it stays while the panel's canvas is hidden.
            GameObject toggleCanvas = Child(root.transform, "ToggleCanvas");
            toggleCanvas.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            // Same millimetre scale as the panel's canvas, so the button matches the panel in
            // size.
            toggleCanvas.transform.localScale = canvasObject.transform.localScale;
            // The "i" button calls the panel's Toggle.
            Button(toggleCanvas.transform, "ToggleButton", "i").onClick.AddListener(panel.Toggle);

            // These strings name the panel's members that hold the canvas, range, group, collider
            // and content objects.
            panel.Set("canvasTransform", canvasObject.transform)
                .Set("objectRange", rangeBox)
                .Set("canvasRectTransform", canvasObject.GetComponent<RectTransform>())
                .Set("canvas", canvas)
                .Set("canvasGroup", group)
                .Set("boxCollider", box)
                .Set("componentRectTransform", contentObject.GetComponent<RectTransform>());
            panel.rendabexWorldToScreenCanvas = toScreen;
            // The reference list starts empty and not null.
            panel.annotMultiReference.annotRefereces = new List<AnnotReference>();
            return root;
        }

        private static ScrollRect Scroll(Transform parent)
        {
            // The ScrollRect gets no content here. Only ImageTemplate assigns one.
            GameObject go = Child(parent, "Scroll");
            go.AddComponent<Image>();
            return go.AddComponent<ScrollRect>();
        }

        /// <summary>The overlay shown inside the range, with its one button.</summary>
        private static GameObject InteractionCanvas()
        {
            // A separate prefab per call, not a child of the panel, handed to each panel that
            // takes an interaction canvas.
            GameObject go = EngineLoop.NewPrefab("InteractionCanvas");
            go.AddComponent<Canvas>();
            Button interact = Button(go.transform, "InteractButton", "E");
            var textButton = interact.gameObject.AddComponent<RENDABEXTextButton>();
            // The click calls the text button's DebugMe with the button's name.
            interact.onClick.AddListener(() => textButton.DebugMe("InteractButton"));
            return go;
        }

        /// <summary>
        /// Two curves over 0 to 1: the first falls eased from 1 to 0, the second stays at 1. The
        /// video and audio panels each get their own pair.
        /// </summary>
        private static AnimationCurve[] RolloffCurves()
            => new[] { AnimationCurve.EaseInOut(0f, 1f, 1f, 0f), new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)) };

        private static GameObject ScrollableTextTemplate()
        {
            GameObject root = PanelTemplate("ScrollableText", out ScrollableText panel, out Transform content);
            // Unlike RENDABEX_Scrollable_Text, this panel has a separate header box above the
            // scrolled body, and no interaction canvas.
            GameObject header = Child(content, "HeaderBox");
            header.AddComponent<Image>();
            ScrollRect scroll = Scroll(content);
            panel.Set("headerText", Text(header.transform, "Header"))
                .Set("bodyText", Text(scroll.transform, "Body"))
                .Set("scrollRect", scroll);
            return root;
        }

        private static GameObject ScrollableTextPanelTemplate()
        {
            // Used for the set when jsonScene is false.
            GameObject root = PanelTemplate("RENDABEX_Scrollable_Text", out RENDABEX_Scrollable_Text panel, out Transform content);
            ScrollRect scroll = Scroll(content);
            panel.Set("text", Text(scroll.transform, "Body"))
                .Set("scrollRect", scroll)
                .Set("interactionCanvas", InteractionCanvas());
            return root;
        }

        private static GameObject HeaderTextTemplate()
        {
            GameObject root = PanelTemplate("RENDABEX_Header_Text", out RENDABEX_Header_Text panel, out Transform content);
            // The header text sits directly in the content, and the scroll area stays empty.
            panel.Set("text", Text(content, "Header"))
                .Set("scrollRect", Scroll(content))
                .Set("interactionCanvas", InteractionCanvas());
            return root;
        }

        private static GameObject SignalTemplate()
        {
            GameObject root = PanelTemplate("RENDABEX_Signal", out RENDABEX_Signal panel, out Transform content);
            // No interaction canvas is set for signals.
            panel.Set("text", Text(content, "Sign"))
                .Set("scrollRect", Scroll(content));
            return root;
        }

        /// <summary>The table: a first row (header cell and one data cell) and the row and cell templates.</summary>
        private static GameObject TableTemplate()
        {
            // The scroll holds a first row built in place. The row and cell prefabs are the
            // templates the panel gets for more rows and cells.
            GameObject root = PanelTemplate("RENDABEX_Scrollable_Table", out RENDABEX_Scrollable_Table panel, out Transform content);
            ScrollRect scroll = Scroll(content);
            GameObject rows = Child(scroll.transform, "Rows");
            TableRow first = TableRowObject(Child(rows.transform, "Row"));
            GameObject rowTemplate = EngineLoop.NewPrefab("TableRow");
            TableRowObject(rowTemplate);
            GameObject columnTemplate = EngineLoop.NewPrefab("TableColumn");
            TableCell(columnTemplate);
            // TableBehaviour and the panel each get their own list, both holding the same first
            // row.
            root.AddComponent<TableBehaviour>().tableRows = new List<TableRow> { first };
            panel.Set("text", Text(content, "Title"))
                .Set("scrollRect", scroll)
                .Set("interactionCanvas", InteractionCanvas())
                .Set("TableRows", new List<TableRow> { first })
                .Set("tableRowPref", rowTemplate)
                .Set("tableColumnPref", columnTemplate);
            return root;
        }

        private static TableRow TableRowObject(GameObject go)
        {
            var row = go.AddComponent<TableRow>();
            // The head is a cell made clickable with a Button. The row starts with one data cell
            // under Cells.
            row.head = TableCell(Child(go.transform, "Head"));
            row.head.gameObject.AddComponent<Button>();
            row.column = new List<TableColumn> { TableCell(Child(Child(go.transform, "Cells").transform, "Cell")) };
            return row;
        }

        private static TableColumn TableCell(GameObject go)
        {
            var cell = go.AddComponent<TableColumn>();
            // The cell's hintergrund member gets the cell's own Image, and its text member gets a
            // Text child.
            cell.hintergrund = go.AddComponent<Image>();
            cell.text = Text(go.transform, "Text");
            return cell;
        }

        private static GameObject ImageTemplate()
        {
            GameObject root = PanelTemplate("RENDABEX_Image", out RENDABEX_Image panel, out Transform content);
            ScrollRect scroll = Scroll(content);
            GameObject pages = Child(content, "PageButtons");
            // Persistent listeners with an int argument: "<" calls UpdatePointer(-1) and ">" calls
            // UpdatePointer(1). They are stored in the buttons' serialized event data.
            UnityEventTools.AddIntPersistentListener(Button(pages.transform, "Previous", "<").onClick, panel.UpdatePointer, -1);
            UnityEventTools.AddIntPersistentListener(Button(pages.transform, "Next", ">").onClick, panel.UpdatePointer, 1);
            panel.Set("scrollRect", scroll)
                .Set("imageComponent", Child(scroll.transform, "Image").AddComponent<RawImage>())
                .Set("interactionCanvas", InteractionCanvas())
                .Set("mutliImagebuttons", pages);

            // The scrolled area takes the picture's height; in full screen the picture zooms with the wheel.
            var picture = (RectTransform)scroll.transform.Find("Image");
            // The new Content object becomes the ScrollRect's content, and VerticalContentFitter
            // sizes it from the picture.
            GameObject area = Child(scroll.transform, "Content");
            scroll.content = area.AddComponent<RectTransform>();
            area.AddComponent<VerticalContentFitter>().Set("contentRect", picture);
            // The picture was found through scroll.transform.Find before this move. Find looks
            // only at direct children, so after the move it would no longer find "Image" there.
            // worldPositionStays is false, so the picture keeps its local layout.
            picture.SetParent(area.transform, false);
            // The zoom gets the picture's RawImage and a Canvas found under the root.
            picture.gameObject.AddComponent<RENDABEXZoomWithMouse>()
                .Set("image", picture.GetComponent<RawImage>())
                .Set("canvas", root.GetComponentInChildren<Canvas>());
            return root;
        }

        /// <summary>The video: picture, player with its audio source, controls and loading panel.</summary>
        private static GameObject VideoTemplate()
        {
            GameObject root = PanelTemplate("RENDABEX_Video", out RENDABEX_Video panel, out Transform content);
            ScrollRect scroll = Scroll(content);
            GameObject picture = Child(scroll.transform, "Picture");
            var image = picture.AddComponent<RawImage>();
            picture.AddComponent<AspectRatioFitter>();
            // The player sits on its own child of the root, outside the content, plays from a URL
            // and does not start by itself.
            GameObject playerObject = Child(root.transform, "Player");
            var player = playerObject.AddComponent<VideoPlayer>();
            player.playOnAwake = false;
            player.source = VideoSource.Url;
            var audio = playerObject.AddComponent<AudioSource>();
            audio.playOnAwake = false;
            // An empty child of the content that is set as the loading panel.
            GameObject loading = Child(content, "Loading");

            GameObject controlsObject = Child(content, "Controls");
            var controls = controlsObject.AddComponent<VideoControls>();
            // Two sets of controls, ScreenBased and WorldBased, each with its own Play and Pause
            // buttons. Only the screen-based set has the volume and time sliders.
            GameObject screenControls = Child(controlsObject.transform, "ScreenBased");
            GameObject worldControls = Child(controlsObject.transform, "WorldBased");
            controls.Set("mainCanvas", root.GetComponentInChildren<Canvas>())
                .Set("RENDABEX_Video", panel)
                .Set("ScreenBasedControls", screenControls)
                .Set("audioControls", Child(screenControls.transform, "Volume").AddComponent<Slider>())
                .Set("videoTimeSlider", Child(screenControls.transform, "Time").AddComponent<Slider>())
                .Set("videoSource", player)
                .Set("ScreenPlayButton", Button(screenControls.transform, "Play").GetComponent<Image>())
                .Set("ScreenPauseButton", Button(screenControls.transform, "Pause").GetComponent<Image>())
                .Set("WorldBasedControls", worldControls)
                .Set("WorldPlayButton", Button(worldControls.transform, "Play").GetComponent<Image>())
                .Set("WorldPauseButton", Button(worldControls.transform, "Pause").GetComponent<Image>());
            // Pressing the time slider holds the video there, releasing it goes on from the slider's time.
            GameObject time = screenControls.transform.Find("Time").gameObject;
            time.AddComponent<RENDABEXVideoSlider>();
            // Handlers for pressing and releasing the pointer on the time slider.
            time.AddComponent<EventTrigger>().triggers.AddRange(new[]
            {
                TriggerEntry(EventTriggerType.PointerDown, data => controls.UpdateSliderInteraction(true)),
                TriggerEntry(EventTriggerType.PointerUp, data => controls.UpdateSliderInteraction(false)),
            });

            // The video is drawn into a 1280×720 RenderTexture without a depth buffer, shown
            // through the RawImage.
            panel.Set("sourceElement", audio)
                .Set("scrollRect", scroll)
                .Set("imageComponent", image)
                .Set("videoSource", player)
                .Set("videoControl", controls)
                .Set("texture", new RenderTexture(1280, 720, 0))
                .Set("interactionCanvas", InteractionCanvas())
                .Set("loadingPanel", loading)
                .Set("animationcurves", RolloffCurves());
            // The same AudioSource is set both as sourceElement and as audioSource.
            panel.audioSource = audio;
            return root;
        }

        private static EventTrigger.Entry TriggerEntry(EventTriggerType type, UnityAction<BaseEventData> call)
        {
            // Wraps one handler in a trigger entry for the given event type.
            var entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(call);
            return entry;
        }

        /// <summary>The audio: file name header, source, play/pause icons and sliders.</summary>
        private static GameObject AudioTemplate()
        {
            GameObject root = PanelTemplate("RENDABEX_Header_Audio", out RENDABEX_Header_Audio panel, out Transform content);
            // The source sits on a child of the root, outside the content, and does not play by
            // itself.
            var source = Child(root.transform, "Source").AddComponent<AudioSource>();
            source.playOnAwake = false;
            GameObject controlsObject = Child(content, "Controls");
            var controls = controlsObject.AddComponent<RENDABEXAudioControlls>()
                .Set("playIcon", Child(controlsObject.transform, "PlayIcon"))
                .Set("pauseIcon", Child(controlsObject.transform, "PauseIcon"))
                .Set("audioSource", source)
                .Set("updateSlider", true)
                .Set("volumeSlider", Child(controlsObject.transform, "Volume").AddComponent<Slider>())
                .Set("timeSlider", Child(controlsObject.transform, "Time").AddComponent<Slider>());
            // The clip is one second long: 44100 samples at 44100 Hz, mono, not streamed.
            panel.Set("audioClip", AudioClip.Create("Jingle", 44100, 1, 44100, false))
                .Set("sourceElement", source)
                .Set("headerText", Text(content, "Header"))
                .Set("interactionCanvas", InteractionCanvas())
                .Set("animationcurves", RolloffCurves())
                .Set("rendabexAudioControlls", new[] { controls });
            return root;
        }

        /// <summary>The document: preview picture, and the download started by interacting in the range.</summary>
        private static GameObject DocumentTemplate()
        {
            GameObject root = PanelTemplate("RENDABEX_Document", out RENDABEX_Document panel, out Transform content);
            ScrollRect scroll = Scroll(content);
            // Range is the child that PanelTemplate made. Its RENDABEXColliderTrigger is passed to
            // the document opener added next to it.
            GameObject range = root.transform.Find("Range").gameObject;
            var open = range.AddComponent<RENDABEXOpenDocument>()
                .Set("root", root)
                .Set("colliderTrigger", range.GetComponent<RENDABEXColliderTrigger>());
            panel.Set("scrollRect", scroll)
                .Set("imageComponent", Child(scroll.transform, "Preview").AddComponent<RawImage>())
                .Set("interactionCanvas", InteractionCanvas())
                .Set("rendabexOpenDocument", open);
            return root;
        }

        #endregion
    }
}
