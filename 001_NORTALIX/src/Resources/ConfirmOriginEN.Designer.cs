namespace NORTALIX.Resources {
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  internal class ConfirmOriginEN {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal ConfirmOriginEN() {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
      get {
        if (object.ReferenceEquals(resourceMan, null)) {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NORTALIX.Resources.ConfirmOriginEN", typeof(ConfirmOriginEN).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }
    
    /// <summary>
    ///   Looks up a localized string similar to We need your permission to use the camera.
    /// </summary>
    internal static string AllowCamera {
      get {
        return ResourceManager.GetString("AllowCamera", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Looks up a localized string similar to We need your permission to check the photo files.
    /// </summary>
    internal static string AllowFolder {
      get {
        return ResourceManager.GetString("AllowFolder", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Looks up a localized string similar to Do you want to take the photo?.
    /// </summary>
    internal static string ConfirmTakePictures {
      get {
        return ResourceManager.GetString("ConfirmTakePictures", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Looks up a localized string similar to Yes.
    /// </summary>
    internal static string Ok {
      get {
        return ResourceManager.GetString("Ok", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Looks up a localized string similar to Please update your NORTALIX mobile application version to start using.
    /// </summary>
    internal static string UpdateVersion {
      get {
        return ResourceManager.GetString("UpdateVersion", resourceCulture);
      }
    }
    
    /// <summary>
    ///   Looks up a localized string similar to Warning.
    /// </summary>
    internal static string Warning {
      get {
        return ResourceManager.GetString("Warning", resourceCulture);
      }
    }
  }
}
