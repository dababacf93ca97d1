/*
 * Declares the operations a caller uses to read and change the server's settings, inspect
 * connected clients and content folders, follow status counters and start, stop or restart the
 * server. Most settings come as a trio: a Keyword getter that returns the setting's name, a getter
 * and a setter. Lists are exposed as a Count method plus getters and setters that take a position,
 * so callers loop from zero up to the count. Setters are declared next to applyChanges,
 * discardChanges and rereadIniFile.
 */
namespace pvConnectServer
{

    internal interface pvserverinterface
    {

      /// <summary>
      /// Each of the three node limits has only a getter here, so a caller holding this interface
      /// can read them but cannot change them.
      /// </summary>
      int MaxMusicNodes
      {
          get;
      }
      int MaxPictureNodes
      {
          get;
      }
      int MaxVideoNodes
      {
          get;
      }
     
      //############# TreeMacro
      int getPictureTreeMacroCount();

      /// <summary>
      /// Takes a position in the picture macro list, so it pairs with getPictureTreeMacroCount for
      /// enumeration; the video and music macros below follow the same count-then-index shape.
      /// </summary>
      string getPictureTreeMacro(int index);
  
      int getVideoTreeMacroCount();
  
      string getVideoTreeMacro(int index);

      int getMusicTreeMacroCount();

      string getMusicTreeMacro(int index);

      /// <summary>
      /// Takes a macro string, such as one returned by the get*TreeMacro methods, rather than a
      /// position.
      /// </summary>
      string getTreeMacroKeyword(string macro);


      //############# MusicNodes
      int getMusicNodeCount();
  
      /// <summary>
      /// The keyword and the display string for a music node are fetched separately with the same
      /// index; picture and video nodes repeat this pattern.
      /// </summary>
      string getMusicNodeKeyword(int index);

      string getMusicNodeString(int index);
  

      /// <summary>
      /// Each media type has its own clear method, so clearing music nodes leaves the picture and
      /// video node lists alone.
      /// </summary>
      void clearMusicNodes();

      int getPictureNodeCount();

      string getPictureNodeKeyword(int index);

      string getPictureNodeString(int index);

      void clearPictureNodes();

      int getVideoNodeCount();

      string getVideoNodeKeyword(int index);

      string getVideoNodeString(int index);

      void clearVideoNodes();
      
      //################# Playlist
     
      string getPlaylistKeyword();

      string getPlaylistLabel();
      void setPlaylistLabel(string label);
     
      string getPlaylistMostPlayedKeyword();

      string getPlaylistMostPlayedLabel();
      void setPlaylistMostPlayedLabel(string label);
     
      string getPlaylistLastPlayedKeyword();
      string getPlaylistLastPlayedLabel();
      void setPlaylistLastPlayedLabel(string label);
     
      //############  VideoRootFolder
      string getVideoRootKeyword();
      string getVideoRoot();
      void setVideoRoot(string videoroot);
     
      //############ MusicRootFolder
      string getMusicRootKeyword();
      string getMusicRoot();
      void setMusicRoot(string musicroot);

      //############ PictureRootFolder
      string getPictureRootKeyword();
      string getPictureRoot();
      void setPictureRoot(string pictureroot);
     
      // ########### IniFile
      string getIniFileName();
    
      //########### IPAdress-Stuff
     
      int getNicCount();

      string getNic(int index);

      //################ UPLOAD
      
      string getUploadEnabledKeyword();
      bool getUploadEnabled();
      void setUploadEnabled(bool enabled);
     
      string getUploadMusicDirKeyword();
      string getUploadMusicDir();
      void setUploadMusicDir(string dir);
     
      string getUploadVideoDirKeyword();
      string getUploadVideoDir();
      void setUploadVideoDir(string dir);
     
      string getUploadPictureDirKeyword();
      string getUploadPictureDir();
      void setUploadPictureDir(string dir);
     
      
      //################ SystemTray
      bool getBgTransEnable();
      void setBgTransEnable(bool enable);
     
      
      // ############ UISettings  
     
      string getSetting(string name);
      void setSetting(string name, string value);
      int getSettingInt(string name);
      void setSettingInt(string name, int value);
      bool getSettingBool(string name);
      void setSettingBool(string name, bool value);
     
      //################ Autotree    
      string getAutotreeKeyword();
      /// <summary>
      /// Maps a numeric autotree value to its keyword; setAutotree accepts either the number or the
      /// string, while getAutotree always answers with the number.
      /// </summary>
      string getAutotreeValueKeyword(int value);
      void setAutotree(string treevalue);
      void setAutotree(int treevalue);
      int getAutotree();
      
      //################ Defaultview  
      string getDefaultviewKeyword();
      string getDefaultview();
      void setDefaultview(string treevalue);
      /// <summary>
      /// Defaultview stores a string but converts both ways: from an index to a keyword here, and
      /// from a keyword back to an index in getDefaultviewValueIndex.
      /// </summary>
      string getDefaultviewValueKeyword(int value);
      int  getDefaultviewValueIndex(string value);
      
      //################ AdobeDatabaseFile
      string getAdobeDatabaseFileKeyword();
      string getAdobeDatabaseFile();
      void setAdobeDatabaseFile(string file);
     
      //################ LicenseKey
      string getLicenseKeyKeyword();
      string getLicenseKey();
      void setLicenseKey(string key);
      
      //################ ConnectedClients   
      int getConnectedClientCount();
      /// <summary>
      /// Client getters and setters take a position in the connected-client list, which runs from
      /// zero to getConnectedClientCount minus one.
      /// </summary>
      bool getConnectedClientStateOK(int index);
      string getConnectedClientMAC(int index);
      int getConnectedClientID(int index);
      bool getConnectedClientEnabled(int index);
      int getClientTableCount();
      /// <summary>
      /// Takes a client id, not a list position, so it must be given a value from
      /// getConnectedClientID rather than the loop index.
      /// </summary>
      string getClientTableName(int id);
      void setConnectedClientEnabled(int index, bool enabled);
      void setConnectedClientMAC(int index, string mac);
      void setConnectedClientID(int index, int id);
      void addConnectedClient(int id, string IP, bool enabled);
      /// <summary>
      /// This overload takes no enabled flag; the other one lets the caller set the flag in the
      /// same call that adds the client.
      /// </summary>
      void addConnectedClient(int id, string IP);
      void resetConnectedClientTable();
     
      //############# ClientAutoenable
      string getClientAutoenableKeyword();
      void setClientAutoenable(bool autoenable);
      bool getClientAutoenable();

      //############# CompilationsDir
      string getCompilationsDirKeyword();
      void setCompilationsDir(string compilationsdir);
      string getCompilationsDir();
      
      //############# ContentDirs
      int getContentDirCount();
      string getContentDirPath(int index);
      bool getContentDirEnabled(int index);
      string getContentDirtype(int index);
      void setContentDirPath(int index, string path);
      void setContentDirEnabled(int index, bool enabled);
      void setContentDirtype(int index, string type);
      /// <summary>
      /// A new content folder gets a path and a type here; its enabled flag is set afterwards
      /// through setContentDirEnabled at its index.
      /// </summary>
      void addContentDir(string path, string type);
      void removeContentDir(int index);
      void removeAllContentDirs();
     
      // ############# DynDns
      string getDYNDNSKeyword();
      string getDYNDNS();
      void setDYNDNS(string dyndns);
     
      //############## HTTP-Port aceesible out of the internet
      string getHTTPRemotePortKeyword();
      void setHTTPRemotePort(int port);
      int getHTTPRemotePort();
      //############## Username
      string getUsernameKeyword();
      void setUsername(string user);
      string getUsername();

      //############## Password
      string getPasswordKeyword();
      void setPassword(string password);
      string getPassword();
      /// <summary>
      /// Clears the password without taking a value, separate from setPassword.
      /// </summary>
      void resetPassword();

      //############## FriendlyName
      string getFriendlyNameKeyword();
      void setFriendlyName(string friendlyname);
      string getFriendlyName();
      
      //############## HTTP-Port
      string getHTTPPortKeyword();
      void setHTTPPort(int port);
      int getHTTPPort();
      
      // ########## IgnoreDir
      string getIgnoreDirKeyword();
      void setIgnoreDir(string ignoredir);
      string getIgnoreDir();
      
      //############# LanIP
      string getServerIPKeyword();
      void setServerIP(string ip);
      string getServerIP();

      //############  iTunes
      string getITunesLibraryFilePathKeyword();
      string getITunesLibraryFilePath();
      void setITunesLibraryFilePath(string libraryFilePath);
     
      //################ Language
      int getLanguageChoicesCount();
         string getLanguageChoicesID(int index);
      string getLanguageChoicesDescription(int index);
      string getLanguageKeyword();
      
      void setLanguage(string language);
      /// <summary>
      /// The index refers to the language choices list enumerated by getLanguageChoicesCount,
      /// getLanguageChoicesID and getLanguageChoicesDescription; the string overload takes the
      /// language directly.
      /// </summary>
      void setLanguage(int index);
      string getLanguage();

      //############# RestartOnNICChanges
      string getRestartOnNICChangesKeyword();
      bool getRestartOnNICChanges();
      void setRestartOnNICChanges(bool enabled);
     
      //############# ScalePIctures
      string getPictureScalingEnabledKeyword();
      bool getPictureScalingEnabled();
      void setPictureScalingEnabled(bool enabled);
      
      //############# Iradio
      string getInternetRadioKeyword();
      bool getInternetRadioShoutcastEnabled();
      bool getInternetRadiovTunerEnabled();
      /// <summary>
      /// Both radio sources are set in a single call while they are read separately, so a caller
      /// that changes one flag has to pass the other's current value from its getter.
      /// </summary>
      void setInternetRadioEnabled(bool shoutcast, bool vtuner);
      
      //################ ShoutcastRereadTime
      string getShoutcastRereadTimeKeyword();
      void setShoutcastRereadTime(int time);
      int getShoutcastRereadTime();
      
      //############## Genre
      string getShoutcastGenreKeyword();
      int getShoutcastGenreCount();
      string getShoutcastGenreName(int index);
      /// <summary>
      /// The getter and the setter for a genre's enabled flag take the same index into the genre
      /// list counted by getShoutcastGenreCount.
      /// </summary>
      bool getShoucastGenreEnabled(int index);
      void setShoutcastGenreEnabled(int index, bool enabled);
      
      //############# RandomizePlaylists
      string getRandomizePlaylistsKeyword();
      void setRandomizePlaylists(bool random);
      bool getRandomizePlaylists();
     
      //################# Scantime
      string getScantimeKeyword();
      int getScantime();
      void setScantime(int scantime);
      /// <summary>
      /// Autoscan is a flag kept apart from the numeric scan time, so a caller changing the scan
      /// mode sets it independently of the interval.
      /// </summary>
      bool getScantimeIsAutoscan();
      void setScantimeIsAutoscan(bool auto);
     
      //################ Streambuffer
      string getStreambufferKeyword();
      int getStreambuffer();
      void setStreambuffer(int buffersize);
      
      //################ UPNPTimeout
      string getUPNPTimeoutKeyword();
      int getUPNPTimeout();
      void setUPNPTimeout(int timeout);

      //################# StandardizeTitles
      string getStandardizeTitlesKeyword();
      bool getStandardizeTitles();
      void setStandardizeTitles(bool enabled);
      
      //############# Logging
      bool getLoggingEnabled();
      void setLoggingEnabled(bool logging);
      /// <summary>
      /// Answers whether logging is active for one category as a bool; it does not return a
      /// severity level.
      /// </summary>
      bool getLogLevel(LOG_LEVEL level);
      void setLogLevel(LOG_LEVEL level, bool active);
      string getLogFile();  
      void clearLogFile();
      
     // ################# ServerStuff
      
      bool getServerRunning();
      void startServer();
      void stopServer();
      void restartServer();
     
      void setServerServiceAutostart(bool autostart);
      bool getServerServiceAutostart();
    
      void rereadIniFile();
      /// <summary>
      /// Returns an int, unlike discardChanges, which returns nothing; callers that need to react
      /// to the outcome have to read this value.
      /// </summary>
      int applyChanges();
      void discardChanges();
      void resetDatabase();
     
      /// <summary>
      /// Gives the license state as an int, apart from the license key string handled by
      /// getLicenseKey and setLicenseKey.
      /// </summary>
      int licenseStatus();
     
      void rescanContentDirs();
     
      void resetSettings();
     
      //################# State
      int getStatusSharedMusic(); 
      /// <summary>
      /// Each shared-content counter has its own getter, and a separate bool getter reports whether
      /// the database is being updated.
      /// </summary>
      int getStatusSharedPictures();
      int getStatusSharedVideos();
      int getStatusSharedStations();
      bool getStatusDatabaseUpdating();
      /// <summary>
      /// Returns the time of the last database update as a string rather than a date type.
      /// </summary>
      string getStatusLastDatabaseUpdate();

      //#################### WpfTranslation
      string getTranslatedDescription(string keyword);
      /// <summary>
      /// Both translation methods take a setting keyword, such as the value returned by one of the
      /// Keyword getters above.
      /// </summary>
      string getTranslatedLongDescription(string keyword);

      string getServerVersion();
      string getInstalledLanguage();
      /// <summary>
      /// Installed language and content directory have single string accessors here, with no
      /// Keyword getter next to them.
      /// </summary>
      void setInstalledLanguage(string l);
      void setContentDir(string contentDir);
      string getContentDir();



    }
}
