using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;

using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;

namespace GartaFen.EditorLib {
  /// <summary>
  /// This object is a singleton used to handle all of the icons associated with all of the project
  /// items we have.  All project items loaded should register themselves here so the correct icons
  /// will be displayed for the given item.  This class also loads the icons embedded in the
  /// resources of this library.
  /// </summary>
  public class ProjectIcons {
    private const String _iconDirectory = "icons";

    /// <summary>
    /// Hashtable to store the image index for the type name
    /// </summary>
    private Hashtable _typeNameToIconIndex = new Hashtable();
		
    /// <summary>
    /// Hashtable to store the image index for the large icons for the type name
    /// </summary>
    private Hashtable _largeTypeNameToIconIndex = new Hashtable();

    /// <summary>
    /// Hashtable to store the image index for the icon filename
    /// </summary>
    private Hashtable _iconFilenameToIconIndex = new Hashtable();

    /// <summary>
    /// Hashtable to store the image index for the large icon filename
    /// </summary>
    private Hashtable _largeIconFilenameToIconIndex = new Hashtable();

    private System.Windows.Forms.ImageList _imageList = null;

    private System.Windows.Forms.ImageList _largeImageList = null;
		
    private String _defaultIconName = "default.gif";

    private int _iconsLoaded = 0;

    public ProjectIcons() {
    }
		
    private static ProjectIcons _instance = null;

    public static ProjectIcons Instance {
      get {
        if(_instance == null) {
          _instance = new ProjectIcons();
        }
        return _instance;
      }
    }

    public int IconsLoaded {
      get {
        return _iconsLoaded;
      }
    }

    public System.Windows.Forms.ImageList ImageList {
      get {
        return _imageList;
      }
      set {
        _imageList = value;
      }
    }
		
    public System.Windows.Forms.ImageList LargeImageList {
      get {
        return _largeImageList;
      }
      set {
        _largeImageList = value;
      }
    }

    public String DefaultIconName {
      get {
        return _defaultIconName;
      }
      set {
        _defaultIconName = value;
      }
    }

    /// <summary>
    /// Builds the resource name as "&lt;assembly simple name&gt;.Icons.&lt;name&gt;", e.g. assembly
    /// "EditorLib" and "default.gif" give "EditorLib.Icons.default.gif". Any failure, including a
    /// missing resource, is logged and yields null.
    /// </summary>
    private Bitmap LoadIconFromEmbeddedResource(Type t, String name) {
      Assembly a = t.Assembly;
      String s = a.GetName().Name;
      s += ".Icons." + name;
      Bitmap bmp = null;
      try {
        Stream stream = a.GetManifestResourceStream(s);
        StreamReader reader = new StreamReader(stream);
        bmp = Bitmap.FromStream(stream) as Bitmap;
        reader.Close();
        stream.Close();
      } catch {
        Tracer.Error("Can't load embedded icon '{0}'", s);
      }
      return bmp;
    }

    /// <summary>
    /// Files each embedded image by its size: within 16x16 goes to the small list, exactly 32x32 to
    /// the large list, and anything else is logged and dropped. Names already in the small map are
    /// skipped.
    /// </summary>
    private void LoadIconFromEmbeddedResource(Assembly assembly, String name) {
      if(!_iconFilenameToIconIndex.Contains(name)) {
        String s = assembly.GetName().Name;
        s += ".Icons." + name;
        Bitmap bmp = null;
        try {
          Stream stream = assembly.GetManifestResourceStream(s);
          StreamReader reader = new StreamReader(stream);
          bmp = Bitmap.FromStream(stream) as Bitmap;
          reader.Close();
          stream.Close();
          // Small images need only fit in 16 on each side, so 16x12 is accepted. Large images must
          // be square at exactly 32.
          if(bmp.Width <= 16 && bmp.Height <= 16) {
            _imageList.Images.Add(bmp);
            int i = _imageList.Images.Count - 1;
            _iconFilenameToIconIndex[name] = i;
          } else if(bmp.Width == bmp.Height && bmp.Width == 32) {
            _largeImageList.Images.Add(bmp);
            int i = _largeImageList.Images.Count - 1;
            _largeIconFilenameToIconIndex[name] = i;
          } else {
            Tracer.Error("Trying to load embedded image '{2}' of unsupported size ({0}x{1})", bmp.Width, bmp.Height, s);
          }
        } catch {
          Tracer.Error("Can't load embedded image '{0}'", s);
        }
      }
    }

    /// <summary>
    /// Reads the ProjectIconAttribute, including an inherited one. Large icons are handled only
    /// when LargeImageList is set and small icons only when ImageList is set. Types keep their
    /// indexes under FullName.
    /// </summary>
    private void LoadIconForType(Type t) {
      GartaFen.Attributes.Type.ProjectIconAttribute pia = TypeUtils.GetAttributeFromClass(t, typeof(GartaFen.Attributes.Type.ProjectIconAttribute), true) as GartaFen.Attributes.Type.ProjectIconAttribute;
      if(pia != null) {
        // An empty LargeIconFilename means the type has no large icon.
        if(_largeImageList != null && (!_largeTypeNameToIconIndex.Contains(t.FullName)) && pia.LargeIconFilename != "") {
          if(!_largeIconFilenameToIconIndex.Contains(pia.LargeIconFilename)) {
            Bitmap bmp = LoadIconFromEmbeddedResource(t, pia.LargeIconFilename);
            if(bmp != null) {
              if(bmp.Width == bmp.Height && bmp.Width == 32) {
                _largeImageList.Images.Add(bmp);
                int i = _largeImageList.Images.Count - 1;
                _largeTypeNameToIconIndex[t.FullName] = i;
                _largeIconFilenameToIconIndex[pia.LargeIconFilename] = i;
              } else {
                Tracer.Error("Trying to load embedded image '{2}' of unsupported size ({0}x{1})", bmp.Width, bmp.Height, pia.LargeIconFilename);
              }
            } else {
              Tracer.Error("Can't load icon for type '{0}'", t.FullName);
            }
          } else {
            // Another type already loaded this file, so this type shares its index instead of
            // adding a duplicate image.
            _largeTypeNameToIconIndex[t.FullName] = _largeIconFilenameToIconIndex[pia.LargeIconFilename];
          }
        }
        if((!_typeNameToIconIndex.Contains(t.FullName)) && _imageList != null) {
          if(!_iconFilenameToIconIndex.Contains(pia.IconFilename)) {
            if(pia.IconFilename != "") {
              if(!_iconFilenameToIconIndex.Contains(pia.IconFilename)) {
                Bitmap bmp = LoadIconFromEmbeddedResource(t, pia.IconFilename);
                if(bmp != null) {
                  if(bmp.Width <= 16 && bmp.Height <= 16) {
                    _imageList.Images.Add(bmp);
                    int i = _imageList.Images.Count - 1;
                    _typeNameToIconIndex[t.FullName] = i;
                    _iconFilenameToIconIndex[pia.IconFilename] = i;
                  } else {
                    Tracer.Error("Trying to load embedded image '{2}' of unsupported size ({0}x{1})", bmp.Width, bmp.Height, pia.IconFilename);
                  }
                  // Counts every small icon that decoded, including one rejected for its size.
                  _iconsLoaded++;
                } else {
                  Tracer.Error("Can't load icon for type '{0}'", t.FullName);
                }
              }
            }
          } else {
            _typeNameToIconIndex[t.FullName] = _iconFilenameToIconIndex[pia.IconFilename];
          }
        }
      }
    }
		
    /// <summary>
    /// Falls back to the default icon's index and returns -1 when neither name is loaded. The
    /// default is looked up by filename, so it must already have been loaded under that name, as
    /// LoadEditorLibImages does.
    /// </summary>
    public int GetImageIndexFromFilename(String filename) {
      if(_iconFilenameToIconIndex.Contains(filename)) {
        return (int)_iconFilenameToIconIndex[filename];
      } else if(_iconFilenameToIconIndex.Contains(_defaultIconName)) {
        return (int)_iconFilenameToIconIndex[_defaultIconName];
      }
      return -1;
    }
		
    /// <summary>
    /// The large fallback uses the same default filename, so it exists only if a 32x32 image was
    /// loaded under that name.
    /// </summary>
    public int GetLargeImageIndexFromFilename(String filename) {
      if(_largeIconFilenameToIconIndex.Contains(filename)) {
        return (int)_largeIconFilenameToIconIndex[filename];
      } else if(_largeIconFilenameToIconIndex.Contains(_defaultIconName)) {
        return (int) _largeIconFilenameToIconIndex[_defaultIconName];
      }
      return -1;
    }

    public int GetImageIndexForType(Type type) {
      if(_typeNameToIconIndex.Contains(type.FullName)) {
        return (int)_typeNameToIconIndex[type.FullName];
      } else if(_iconFilenameToIconIndex.Contains(_defaultIconName)) {
        return (int)_iconFilenameToIconIndex[_defaultIconName];
      }
      return -1;
    }

    public int GetLargeImageIndexForType(Type type) {
      if(_largeTypeNameToIconIndex.Contains(type.FullName))
        return (int)_largeTypeNameToIconIndex[type.FullName];
      else if(_largeIconFilenameToIconIndex.Contains(_defaultIconName))
        return (int)_largeIconFilenameToIconIndex[_defaultIconName];
      return -1;
    }
        
    /// <summary>
    /// ImageList must be set first. LargeImageList may stay null, in which case large icons are
    /// skipped. If the type scan throws ReflectionTypeLoadException, the list stays empty and no
    /// icons load.
    /// </summary>
    public void LoadScriptObjectIcons() {
      if(_imageList == null)
        throw new ArgumentException("ImageList must be set before using this object");
      Type[] types = new Type[]{};
      try {
        types = TypeUtils.GetTypesWithInterface(typeof(IScriptObject), false, false);
      } catch (ReflectionTypeLoadException e) {
        Tracer.Debug("LoadScriptObjectIcons failed due to a ReflectionTypeLoadException. Message: " + e.Message);
      }
      foreach(Type t in types) {
        LoadIconForType(t);
      }
    }

    /// <summary>
    /// Loads every resource under "&lt;assembly&gt;.Icons." in this assembly, keyed by the rest of
    /// the name. For example, "EditorLib.Icons.folder.gif" is keyed as "folder.gif".
    /// </summary>
    public void LoadEditorLibImages() {
      Assembly assembly = Assembly.GetExecutingAssembly();
      String name = assembly.GetName().Name;
      name += ".Icons.";
      String[] manifestNames = assembly.GetManifestResourceNames();
      System.Collections.ArrayList matchingList = new System.Collections.ArrayList();
      foreach(String s in manifestNames) {
        if(s.StartsWith(name)) {
          matchingList.Add(s.Replace(name, ""));
        }
      }
      foreach(String i in matchingList) {
        LoadIconFromEmbeddedResource(assembly, i);
      }
    }
        
    /// <summary>
    /// Returns null when the name is unknown, the list is unset or the index is out of range.
    /// Unlike the index getters, it does not fall back to the default icon.
    /// </summary>
    public Bitmap GetBitmapFromFilename(String s) {
      if((_iconFilenameToIconIndex.Contains(s) == true) && (_imageList != null)) {
        int i = (int)_iconFilenameToIconIndex[s];
        if((i > -1) && (i < _imageList.Images.Count)) {
          return _imageList.Images[i] as Bitmap;
        } else {
          return null;
        }
      } else {
        return null;
      }
    }
        
    public Bitmap GetLargeBitmapFromFilename(String s) {
      if((_largeIconFilenameToIconIndex.Contains(s) == true) && (_largeImageList != null)) {
        int i = (int)_largeIconFilenameToIconIndex[s];
        if((i > -1) && (i < _largeImageList.Images.Count)) {
          return _largeImageList.Images[i] as Bitmap;
        } else {
          return null;
        }
      } else {
        return null;
      }
    }
  }
}
