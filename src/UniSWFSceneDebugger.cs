/*
 * Builds an XML text dump of the running Unity scene and the UniSWF runtime state for debugging.
 * Start logs the dump once, and dumpScene creates one UniSWFXmlDump writer that every dump...ToXml
 * method appends to. Each method writes a node with beginNodeOpen, attr and beginNodeClose, or
 * with beginNodeWithAttr or beginNode, then child values, then endNode with the same name, so
 * calls nest strictly in call order. The scene dump writes the texture manager, then each
 * GameObject with its components, then quality settings and the SWF context cache. Display objects
 * recurse through container children, and MovieClip behaviours reach that tree through their
 * stage.
 */
using UnityEngine;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.ui;

public class UniSWFSceneDebugger : MonoBehaviour
{
    /// <summary>
    /// Written as the version attribute of the root scene node so a dump can be matched to the tool
    /// that produced it.
    /// </summary>
    public const string version = "0.0.1";

    /// <summary>
    /// Runs once when the component starts and writes the whole scene dump to the Unity console.
    /// </summary>
    void Start()
    {
        Debug.Log(dumpScene());
    }

	#region Static tools

    /// <summary>
    /// Tested with bitwise AND in dumpDisplayObjectToXml: Default (0) skips the event listener
    /// node, while any value with bit 1 or bit 2 set, GraphicsOPs (3) included, writes it.
    /// </summary>
    public enum DumpFlags
    {
        Default = 0,
        All = 1,
        EventDisptcher = 2,
        GraphicsOPs = 3,
    };

    /// <summary>
    /// Texture names skipped by dumpSceneTextureResourcesToXml, matched by exact, case-sensitive
    /// name through Array.IndexOf; repeated entries do not change the result.
    /// </summary>
    public static string[] editorIngoreTextures = {
        "", 
        "Font Texture",
        "Font Texture",
        "box",
        "button active",
        "button hover",
        "button on hover",
        "button on",
        "button",
        "horizontal scrollbar thumb",
        "horizontal scrollbar",
        "horizontalslider",
        "slider thumb active",
        "slider thumb",
        "slider thumb hover", 
        "toggle active",
		"toggle hover",
		"toggle on hover",
		"toggle on",
		"toggle on active",
		"toggle",
		"vertical scrollbar thumb",
		"vertical scrollbar",
        "verticalslider",
        "window on",
        "window",
        "textfield",
        "textfield on",
        "textfield hover",
        // Ignore Unity icons
        "d_SceneViewFx",
        "AudioListener Icon",
        "Font Texture",
        "Font Texture",
        "Font Texture",
        "Font Texture",
        "Font Texture",
        "Font Texture",
        "d_WaitSpin02",
        "d_MoveTool",
        "d_WaitSpin11",
        "d_PlayButtonProfile",
        "Folder Icon",
        "d_ToolHandleLocal",
        "d_WaitSpin06",
        "d_ToolHandleGlobal",
        "d_ViewToolMove",
        "MeshRenderer Icon",
        "Mesh Icon",
        "d_StepButton",
        "FlareLayer Icon",
        "d_PauseButton",
        "d_RotateTool On",
        "d_SceneViewAudio",
        "Material Icon",
        "d_PauseButton On",
        "Camera Gizmo",
        "d_FilterByType",
        "d_WaitSpin05",
        "d_ToolHandlePivot",
        "d_WaitSpin09",
        "d_ViewToolOrbit",
        "d_WaitSpin08",
        "d_ViewToolOrbit On",
        "d_FilterByLabel",
        "d_WaitSpin10",
        "d_PlayButtonProfile On",
        "d_WaitSpin00",
        "d_ScaleTool On",
        "d_ToolHandleCenter",
        "d_PauseButton Anim",
        "d_ViewToolMove On",
        "d_WaitSpin01",
        "d_ViewToolZoom On",
        "FolderEmpty Icon",
        "d_PlayButton On",
        "d_PlayButton",
        "d_ScaleTool",
        "d_MoveTool on",
        "d_StepButton Anim",
        "d_PlayButton Anim",
        "d_WaitSpin03",
        "Camera Icon",
        "d_SceneViewLighting",
        "d_StepButton On",
        "d_RotateTool",
        "d_ViewToolZoom",
        "cs Script Icon",
        "d_Favorite",
        "d_WaitSpin07",
        "d_UnityEditor.HierarchyWindow",
        "Transform Icon",
        "MeshFilter Icon",
        "SceneAsset Icon",
        "d_PlayButtonProfile Anim",
        "GUILayer Icon",
        "d_WaitSpin04"
    };

    /// <summary>
    /// Convenience entry point that runs the full scene dump into a fresh writer and returns the
    /// accumulated XML text.
    /// </summary>
    public static string dumpScene()
    {
        var xml = new UniSWFXmlDump();

        dumpSceneToXml(xml);

        return xml.xmlStr;
    }

    /// <summary>
    /// Same as dumpScene but limited to one display object and its subtree, using the given flags
    /// for every level of the recursion.
    /// </summary>
    public static string dumpDisplayObject(DisplayObject d, DumpFlags flags = DumpFlags.All)
    {
        var xml = new UniSWFXmlDump();

        dumpDisplayObjectToXml(xml, d, flags);

        return xml.xmlStr;
    }

    /// <summary>
    /// Writes the root scene node; its children appear in a fixed order: texture manager, each
    /// GameObject, quality settings, then the SWF context cache.
    /// </summary>
    public static void dumpSceneToXml(UniSWFXmlDump xml)
    {
        // FindObjectsOfType returns only active objects in loaded scenes, so inactive GameObjects
        // and their components are absent from the dump and from the count.
        var allGameObjects = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		
        xml.beginNodeOpen("scene");
        xml.attr("version", version);
        xml.attr("totalGameObjects", allGameObjects.Length.ToString());
        xml.beginNodeClose();

        dumpGlobalTextureManagerToXml(xml);
        
        for (int i = 0; i < allGameObjects.Length; i++)
        {
            dumpGameObjectToXml(xml, allGameObjects[i]);
        }

        dumpSceneQualitySettingsToXml(xml);

        dumpSwfContextCacheToXml(xml);

        xml.endNode("scene");
    }

    /// <summary>
    /// Each cached context is written under the dictionary key it is stored with, passed as its
    /// name attribute.
    /// </summary>
    public static void dumpSwfContextCacheToXml(UniSWFXmlDump xml)
    {
        xml.beginNodeOpen("ContextCache");
        xml.beginNodeClose();
        {
            var cache = MovieClipPlayer.getGlobalContextCache();
            foreach (var kv in cache)
            {
                dumpSwfAssetContextToXml(xml, kv.Value, kv.Key);
            }
        }
        xml.endNode("ContextCache");

    }

    /// <summary>
    /// dictName is optional; when null the context node has no name attribute. The export count
    /// attribute is written before the body so it can be compared with the number of AssetBaseInfo
    /// nodes that follow.
    /// </summary>
    public static void dumpSwfAssetContextToXml(UniSWFXmlDump xml, SwfAssetContext context, string dictName = null)
    {
        xml.beginNodeOpen("SwfAssetContext");
        if (dictName != null)
        {
            xml.attr("name", dictName);
        }
        xml.attr("exportCount", context.exports.Count.ToString());
        xml.beginNodeClose();
        {
            // Object References
            xml.addObjectRef("textureManager", context.textureManager, "ITextureManager");

			// Primitives
			xml.addString("swfPrefix", context.swfPrefix);
			xml.addString("sharedAssets", context.sharedAssets);
			xml.addFloat("version", context.version);

            // Object References
            xml.addObjectRef("resourceLoader", context.resourceLoader, "ISwfResourceLoader");
            xml.addObjectRef("assetBundle", context.assetBundle, "AssetBundle");

			// String referrence list
			xml.addArray("stringTable", context.stringTable);
			
			// Object chained to an exports
			foreach (var kv in context.exports)
			{
				var assetInfo = kv.Value;
				xml.beginNodeOpen("AssetBaseInfo");
                xml.attr("assetClassType", assetInfo.GetType().ToString());
				xml.attr("type", assetInfo.type.ToString());
				xml.attr("cid", assetInfo.cid.ToString());
				// A dictionary key that differs from the asset's own cid is recorded as an extra
				// attribute rather than hidden; e.g. key 12 holding an asset with cid 7 writes
				// cid="7" and missmatch_dict_cid="12".
				if (kv.Key != assetInfo.cid)
				{
					xml.attr("missmatch_dict_cid", kv.Key.ToString());
				}
				xml.beginNodeClose();
				{
					if (!string.IsNullOrEmpty(assetInfo.className))
					{
						xml.addString("className", assetInfo.className);
					}
					
					// Flags an export whose back-reference points to a context other than the one
					// that lists it.
					if (assetInfo.assetContext != context)
					{
						xml.addString("hasInvalidContex", "True");
					}
					
					// More details post information
					if (assetInfo is MovieClipAssetInfo)
					{
						var movieClipAsset = assetInfo as MovieClipAssetInfo;
						xml.addBool("shared", movieClipAsset.shared);
						
						// The frame count goes through addFloat, so it appears in the float format
						// the writer uses.
						xml.addFloat("frameCount", movieClipAsset.frames.Count);
					}
					else if (assetInfo is BitmapFontAssetInfo)
					{
						var fontAsset = assetInfo as BitmapFontAssetInfo;
						xml.addBool("shared", fontAsset.shared);

						xml.addFloat("charCount", fontAsset.characters.Count);
					}
					else if (assetInfo is BitmapAssetInfo)
					{
						var bmpAsset = assetInfo as BitmapAssetInfo;
						xml.addString("textureUri", bmpAsset.textureUri);
					}
				}
				xml.endNode("AssetBaseInfo");
			}
        }
        xml.endNode("SwfAssetContext");
    }

    /// <summary>
    /// Writes nothing, not even an empty node, when the dispatcher has no listener table or it is
    /// empty. Otherwise listeners are grouped in one list node per event type name, each delegate
    /// in registration list order.
    /// </summary>
    public static void dumpEventDispatcherToXml(UniSWFXmlDump xml, EventDispatcher dispatcher)
    {
        var eventListeners = dispatcher.getEventListeners();
        if (eventListeners == null || eventListeners.Count == 0) return ;

        xml.beginNodeOpen("EventDispatcher");
        xml.attr("eventsListenCount", eventListeners.Count.ToString());
        xml.beginNodeClose();
        {
            // Go through all the listen types
            foreach (KeyValuePair<string, List<EventDelegate>> kv in eventListeners)
            {
                xml.beginNodeOpen("EventDelegateList");
                xml.attr("name", kv.Key);
                xml.beginNodeClose();

                var delegateList = kv.Value;
                for (int i = 0; i < delegateList.Count; i++)
                {
                    var eventDelegate = delegateList[i];
                    xml.beginNodeOpen("EventDelegate");
                    xml.beginNodeClose();

                    // Uses Unity's object truth test, so a null or destroyed GameObject is
                    // skipped.
                    if (eventDelegate.gameObject)
                    {
                        xml.addString("gameObject", eventDelegate.gameObject.ToString());
                    }
                    if (eventDelegate.targetObject != null)
                    {
                        xml.addString("targetObject", eventDelegate.targetObject.ToString());
                    }
                    if (eventDelegate.functionName != null)
                    {
                        xml.addString("functionName", eventDelegate.functionName);
                    }
                    xml.addString("dispatchType", eventDelegate.dispatchType.ToString());
                    if (eventDelegate.delegateCallback != null)
                    {
                        var del = eventDelegate.delegateCallback;
                        xml.beginNodeOpen("delegateCallback");
                        xml.beginNodeClose();
                        {
                            // Delegate.Target is null for delegates bound to static methods, so
                            // only instance callbacks get a target entry.
                            if (del.Target != null)
                            {
                                xml.addString("target", del.Target.ToString());
                            }
                            if (del.Method != null)
                            {
                                xml.addString("method", del.Method.ToString());
                                // ReflectedType can be null for methods not obtained through a
                                // type, so it is checked before taking its full name.
                                if (del.Method.ReflectedType != null)
                                {
                                    xml.addString("reflectedType", del.Method.ReflectedType.FullName);
                                }
                            }
                        }
                        xml.endNode("delegateCallback");
                    }
                    xml.addBool("useCapture", eventDelegate.useCapture);
                    if (eventDelegate.internalDelegate != null)
                    {
                        xml.addString("internalDelegate", eventDelegate.internalDelegate.ToString());
                    }

                    xml.endNode("EventDelegate");
                }

                xml.endNode("EventDelegateList");
            } // End foreach
        }
        xml.endNode("EventDispatcher");
    }

    /// <summary>
    /// Records quality settings that affect rendering, with the current quality level index as an
    /// attribute.
    /// </summary>
    public static void dumpSceneQualitySettingsToXml(UniSWFXmlDump xml)
    {
        xml.beginNodeOpen("QualitySettings");
        xml.attr("qualityLevel", QualitySettings.GetQualityLevel().ToString());
        xml.beginNodeClose();
        {
            xml.addFloat("antiAliasing", QualitySettings.antiAliasing);
            xml.addFloat("lodBias", QualitySettings.lodBias);
            xml.addFloat("masterTextureLimit", QualitySettings.masterTextureLimit);
            xml.addFloat("antiAliasing", QualitySettings.antiAliasing);
        }
        xml.endNode("QualitySettings"); //XML Node <QualitySettings>
    }

    public static void dumpSceneTextureResourcesToXml(UniSWFXmlDump xml)
    {
        // Resources.FindObjectsOfTypeAll also returns assets and editor-internal textures, which
        // is why the name filter below is needed.
        var allTextures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];

        xml.beginNodeOpen("TextureResources");
        xml.attr("textureCount", allTextures.Length.ToString());
        xml.beginNodeClose();
        {
            for (int i = 0; i < allTextures.Length; i++)
            {
                var tex = allTextures[i];
                // Textures with an empty name or a name in editorIngoreTextures are skipped, so
                // textureCount counts all found textures, not only the written ones.
                if (System.Array.IndexOf(editorIngoreTextures, tex.name) != -1 || string.IsNullOrEmpty(tex.name))
                {
                    continue ;
                }

                dumpTextureResourcesToXml(xml, allTextures[i]);
            }
        }
        xml.endNode("TextureResources"); //XML Node <TextureResources>
    }

    /// <summary>
    /// Texture2D instances get a Texture2D element with format and mipmap data; other textures get
    /// a plain Texture element. The closing tag is chosen by the same test so it matches the
    /// opening one.
    /// </summary>
    public static void dumpTextureResourcesToXml(UniSWFXmlDump xml, Texture tex)
    {
        var tex2D = tex as Texture2D;

        // The as-cast yields null for non-Texture2D textures, and Unity's implicit bool turns that
        // into false.
        if (tex2D)
        {
            xml.beginNodeOpen("Texture2D");
        }
        else
        {
            xml.beginNodeOpen("Texture");
        }
        xml.attr("name", tex.name);
        xml.beginNodeClose();
        {
            xml.addString("hideFlags", tex.hideFlags.ToString());
            xml.addFloat("width", tex.width);
            xml.addFloat("height", tex.height);
            xml.addString("filterMode", tex.filterMode.ToString());
            xml.addVector2("texelSize", tex.texelSize);
            xml.addString("wrapMode", tex.wrapMode.ToString());
            xml.addFloat("anisoLevel", tex.anisoLevel);
            
            // Texture2D only
            if (tex2D)
            {
                xml.addString("format", tex2D.format.ToString());
                xml.addFloat("mipMapBias", tex2D.mipMapBias);
                xml.addFloat("mipmapCount", tex2D.mipmapCount);
                xml.endNode("Texture2D"); //XML Node </Texture2D>
            }
            else
            {
                xml.endNode("Texture"); //XML Node </Texture>
            }
        }
    }

    /// <summary>
    /// Writes the material name, its shader and, when present, the name of its main texture.
    /// </summary>
    public static void dumpMaterialToXml(UniSWFXmlDump xml, Material mat)
    {
        xml.beginNodeOpen("Material");
        xml.attr("name", mat.name);
        xml.beginNodeClose();
        {
			xml.addShaderName("shader", mat.shader);
            
            // HasProperty is checked first because Unity reports an error when mainTexture is read
            // from a material whose shader has no _MainTex.
            if (mat.HasProperty("_MainTex") && mat.mainTexture)
            {
                xml.addString("mainTextureName", mat.mainTexture.name);
            }
        }
        xml.endNode("Material"); 
    }

    /// <summary>
    /// Static TextureManager settings are written even when no instance exists; the Materials and
    /// Textures nodes are then written empty.
    /// </summary>
    public static void dumpGlobalTextureManagerToXml(UniSWFXmlDump xml)
    {
        xml.beginNodeOpen("TextureManager");
        xml.beginNodeClose();
        {
			// Member variables
            var globalTextureMgr = TextureManager.instance;
			xml.addBool("allowEditorUnload", TextureManager.allowEditorUnload);
			xml.addString("baseBitmapShaderName", TextureManager.baseBitmapShaderName);
            xml.addString("baseBitmapAdditiveMaterial", TextureManager.baseBitmapAdditiveMaterial);
			xml.addString("baseColorShaderName", TextureManager.baseColorShaderName);
            xml.addString("baseBitmapMaskMaterial", TextureManager.baseBitmapMaskMaterial);

            xml.addShaderName("baseBitmapShader", TextureManager.baseBitmapShader);
			xml.addShaderName("baseColorShader", TextureManager.baseColorShader);
			xml.addShaderName("baseBitmapAddShader", TextureManager.baseBitmapAddShader);
			xml.addShaderName("baseBitmapMaskShader", TextureManager.baseBitmapMaskShader);

			xml.addBool("isOpenGL", TextureManager.isOpenGL);
			xml.addBool("isD3D10", TextureManager.isD3D10);
			xml.addBool("isD3D", TextureManager.isD3D);
			
            // Dump cache
            xml.beginNodeOpen("Materials");
            xml.beginNodeClose();
            if (globalTextureMgr != null)
            {
                // Each cached material and texture is written through the same helpers used
                // elsewhere, so entries look alike wherever they appear.
                foreach (var kv in globalTextureMgr.materials)
                {
                    dumpMaterialToXml(xml, kv.Value);
                }
            }
            xml.endNode("Materials");

            xml.beginNodeOpen("Textures");
            xml.beginNodeClose();
            if (globalTextureMgr != null)
            {
                foreach (var kv in globalTextureMgr.textures)
                {
                    dumpTextureResourcesToXml(xml, kv.Value);
                }
            }
            xml.endNode("Textures");
        }
        xml.endNode("TextureManager"); //XML Node <TextureManager>
    }

    /// <summary>
    /// Wraps every component of the GameObject, in GetComponents order, inside a node named after
    /// the object.
    /// </summary>
    public static void dumpGameObjectToXml(UniSWFXmlDump xml, GameObject go)
    {
        xml.beginNodeWithAttr("GameObject", "name", go.name);
        {
            var allComponents = go.GetComponents<Component>();
            for (int i = 0; i < allComponents.Length; i++)
            {
                dumpComponentToXml(xml, allComponents[i]);
            }
        }
        xml.endNode("GameObject");
    }

    public static void dumpComponentToXml(UniSWFXmlDump xml, Component component)
    {
		// The two UniSWF behaviours get full dumps. All other components get a one-line summary; the
		// null entry of a missing script gets none.
		if (component is MovieClipBehaviour)
		{
	        dumpMovieClipBehaviour(xml, component as MovieClipBehaviour);
		}
		else if (component is MovieClipOverlayCameraBehaviour)
		{
	        dumpMovieClipOverlayCameraBehaviour(xml, component as MovieClipOverlayCameraBehaviour);
		}
		else if (component != null)
		{
	        xml.beginNodeOpen("Component");
	        xml.attr("name", component.name);
	        xml.attr("type", component.GetType().Name);
			// Component itself has no enabled member, so it is looked up by reflection on the
			// runtime type: a property first, then a public field. When neither exists, e.g. for
			// Transform, the enabled attribute is left out.
			var enabledProp = component.GetType().GetProperty("enabled");
			var enabledField = component.GetType().GetField("enabled");
			if (enabledProp != null)
	        {
				xml.attr("enabled", enabledProp.GetValue(component, null).ToString());
	        }
	        else if (enabledField != null)
			{
				xml.attr("enabled", enabledField.GetValue(component).ToString());	
			}
	        xml.beginNodeClose();
	        xml.endNode("Component");
		}
    }

	/// <summary>
	/// Writes the behaviour's renderOnAwake flag, then the Mesh returned by applyToMeshRenderer,
	/// then the whole stage tree with the default flags.
	/// </summary>
	public static void dumpMovieClipBehaviour(UniSWFXmlDump xml, MovieClipBehaviour mcb)
	{
        xml.beginNodeWithAttr("MovieClipBehaviour", "name", mcb.name);
        {
            xml.addBool("renderOnAwake", mcb.renderOnAwake);

            MeshRenderer meshRenderer = null;
            dumpMeshToXml(xml, mcb.gfxGenerator.applyToMeshRenderer(meshRenderer));
            
            dumpDisplayObjectToXml(xml, mcb.stage);
        }
        xml.endNode("MovieClipBehaviour");
	}

    /// <summary>
    /// Same layout as dumpMovieClipBehaviour without renderOnAwake: the generated mesh, then the
    /// stage tree.
    /// </summary>
    public static void dumpMovieClipOverlayCameraBehaviour(UniSWFXmlDump xml, MovieClipOverlayCameraBehaviour overlay)
	{
        xml.beginNodeWithAttr("MovieClipOverlayCameraBehaviour", "name", overlay.name);
        {
            dumpMeshToXml(xml, overlay.gfxGenerator.applyToMeshRenderer(null));
            
            dumpDisplayObjectToXml(xml, overlay.stage);
        }
        xml.endNode("MovieClipOverlayCameraBehaviour");
	}

    /// <summary>
    /// The element is named after the runtime type, e.g. MovieClip, and objTypeName is reused for
    /// endNode so the tags match. Transform values and matrices come first, then bounds, subclass
    /// details, listeners and finally children.
    /// </summary>
    public static void dumpDisplayObjectToXml(UniSWFXmlDump xml, DisplayObject d, DumpFlags flags = DumpFlags.All)
    {
        var objTypeName = d.GetType().Name;

        xml.beginNodeWithAttr(objTypeName, "name", d.name);

        xml.addFloat("x", d.x);
        xml.addFloat("y", d.y);
        xml.addFloat("width", d.width);
        xml.addFloat("height", d.height);
        xml.addFloat("scaleX", d.scaleX);
        xml.addFloat("scaleY", d.scaleY);
        xml.addFloat("rotation", d.rotation);
        xml.addFloat("alpha", d.alpha);
		xml.addBool("visible", d.visible);
        xml.addMatrix("localMatrix", d.getMatrix());
        xml.addMatrix("concatMatrix", d.getFullMatrix());
        // Passing null gives bounds in the object's own space; the two calls below give the same
        // bounds in parent and stage space.
        xml.addRect("bounds", d.getBounds(null).rect);
        // Detached objects may have no parent or stage, and the matching bounds are then omitted.
        if (d.parent != null)
        {
            xml.addRect("boundsInParent", d.getBounds(d.parent).rect);
        }
        if (d.stage != null)
        {
            xml.addRect("boundsInStage", d.getBounds(d.stage).rect);
        }

        // Subclasses handling
        if (d is pumpkin.display.Sprite)
        {
            var sprite = d as pumpkin.display.Sprite;

            // Dump graphics
            dumpGraphicsToXml(xml, sprite.graphics);
        }

        if (d is BitmapTextField)
        {
            var bmpTxt = d as BitmapTextField;
            dumpBitmapTextFieldToXml(xml, bmpTxt);
        }

        if (d is MovieClip)
        {
            var mc = d as MovieClip;
            // addTags is false so the MovieClip fields sit directly inside this display object's
            // node instead of in a nested MovieClip element.
            dumpMovieClipToXml(xml, mc, false);
        }

        // Internals
        if ((flags & DumpFlags.EventDisptcher) != 0 || (flags & DumpFlags.All) != 0)
        {
            dumpEventDispatcherToXml(xml, d);
        }

        // Recursion
        if (d is DisplayObjectContainer)
        {
            var container = d as DisplayObjectContainer;

            // Children are visited in index order, so the XML order follows the container's
            // display order.
            for (int i = 0; i < container.numChildren; i++)
            {
                // Children are dumped with this call's flags.
                dumpDisplayObjectToXml(xml, container.getChildAt(i), flags);
            }
        }
        xml.endNode(objTypeName);
    } //End dumpDisplayObjectToXml()

    /// <summary>
    /// With addTags false the caller owns the enclosing node and only the fields are written.
    /// </summary>
    public static void dumpMovieClipToXml(UniSWFXmlDump xml, MovieClip mc, bool addTags = true)
    {
        if (addTags)
        {
            xml.beginNode("MovieClip");
        }

        xml.addString("exportedSymbolName", mc.exportedSymbolName);
        xml.addFloat("currentFrame", mc.currentFrame);
        xml.addFloat("totalFrames", mc.totalFrames);

        if (addTags)
        {
            xml.endNode("MovieClip");
        }
    }
	
	/// <summary>
	/// Writes the layout's auto-scale flag and its three size vectors; addTags works as in
	/// dumpMovieClipToXml.
	/// </summary>
	public static void dumpMovieClipLayoutToXml(UniSWFXmlDump xml, MovieClipLayout mcl, bool addTags = true)
    {
        if (addTags)
        {
            xml.beginNode("MovieClipLayout");
        }

        xml.addBool("enableAutoScaleStage", mcl.enableAutoScaleStage);
		xml.addVector2("localScreenSize", mcl.localScreenSize);
		xml.addVector2("baselineSize", mcl.baselineSize);
		xml.addVector2("screenSize", mcl.screenSize);

        if (addTags)
        {
            xml.endNode("MovieClipLayout");
        }
    } 

    /// <summary>
    /// One GraphicsDrawOP node per entry, in the order the ops appear in drawOPs.
    /// </summary>
    public static void dumpGraphicsToXml(UniSWFXmlDump xml, pumpkin.display.Graphics gfx)
    {
        xml.beginNode("Graphics");
        for (int i = 0; i < gfx.drawOPs.Count; i++)
        {
            var op = gfx.drawOPs[i];
            dumpGraphicsDrawOPToXml(xml, op);
        }
        xml.endNode("Graphics");
    }

    public static void dumpGraphicsDrawOPToXml(UniSWFXmlDump xml, GraphicsDrawOP op)
    {
        xml.beginNode("GraphicsDrawOP");
        xml.addFloat("x", op.x);
        xml.addFloat("y", op.y);
        xml.addFloat("drawWidth", op.drawWidth);
        xml.addFloat("drawHeight", op.drawHeight);
        xml.addColor("color", op.color);
        // Unity's implicit bool skips a missing or destroyed material; the matrix is a plain
        // reference check.
        if (op.material)
        {
            dumpMaterialToXml(xml, op.material);
        }
        if (op.matrix != null)
        {
            xml.addMatrix("matrix", op.matrix);
        }
        xml.endNode("GraphicsDrawOP");
    }

    /// <summary>
    /// Writes only an empty BitmapTextField node, which still marks the object's type in the tree.
    /// </summary>
    public static void dumpBitmapTextFieldToXml(UniSWFXmlDump xml, BitmapTextField bmpTxt)
    {
        xml.beginNode("BitmapTextField");
        
        xml.endNode("BitmapTextField");
    }

    /// <summary>
    /// Writes vertex and color arrays, then one index array per submesh labelled by its index; e.g.
    /// subMeshCount 2 gives index[0] and index[1].
    /// </summary>
    public static void dumpMeshToXml(UniSWFXmlDump xml, Mesh m)
    {
        xml.beginNodeWithAttr("Mesh", "name", m.name);

        xml.addArray("vertices", m.vertices);
        xml.addArray("colors", m.colors);

        {
            for (int i = 0; i < m.subMeshCount; i++)
            {
                xml.addArray("index[" + i + "]", m.GetIndices(i));
            }
        }
        xml.endNode("Mesh"); //XML Node <Mesh>
    }
	#endregion Static tools
	
}
