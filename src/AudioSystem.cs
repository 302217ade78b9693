/*
 * Plays every game sound through one persistent instance. Play sorts each event type into one of
 * three paths. Background music uses a single non-positional source. Menu-style sounds use a
 * second single source, so each one cuts off the last. Object sounds use a source kept as a named
 * child of the target, created on first use and reused after that. Volume settings live here:
 * SetVolume pushes them to the existing sources, and each play call applies them again.
 * PlaybackBGM and RecoverPlay switch the music pitch between reverse and normal.
 */
using UnityEngine;

public class AudioSystem : MonoBehaviour {
    //------------------------------------------------------------------------------
    // SingletonPattern
    //------------------------------------------------------------------------------
    private static AudioSystem instance;
    /// <summary>
    /// Returns the cached instance, or searches the loaded scenes for one if Awake has not run yet;
    /// it can still return null when no AudioSystem exists.
    /// </summary>
    public static AudioSystem GetInstance(){
        if(instance == null){ 
            instance = FindObjectOfType(typeof(AudioSystem)) as AudioSystem;
        }
        return instance;
    }

    //------------------------------------------------------------------------------
    // 组件
    //------------------------------------------------------------------------------
    [SerializeField] private AudioSource _audioSourcePrefab = null; // 用于实例化新的AudioSource组件
    //------------------------------------------------------------------------------
    // 音频素材
    //------------------------------------------------------------------------------
    [Header("音频素材")]
    public AudioClip BGM_S1;
    public AudioClip BGM_S2;
    public AudioClip BGM_S3;
    public AudioClip BGM_MAIN_MENU;
    
    public AudioClip UI_MOVE;
    public AudioClip UI_PRESS;
    public AudioClip UI_OPEN_MENU;
    public AudioClip UI_CLOSE_MENU;
    public AudioClip UI_SLIDER;
    
    public AudioClip PRI_WALK;
    public AudioClip PRI_SWIM;
    public AudioClip PRI_JUMP;
    public AudioClip PRI_LAND;
    public AudioClip PRI_OVER_SPEED;
    public AudioClip PRI_IN_WATER;

    public AudioClip BOX_BREAK;
    public AudioClip BOX_RESET;

    public AudioClip ICE_BREAK;
    public AudioClip FREEZE_BEAM;
    public AudioClip WIND_ZONE;
    
    public AudioClip CORPSE_DIE_FALLEN;
    public AudioClip CORPSE_DIE_FROZEN;
    public AudioClip CORPSE_DIE_DROWN;
    public AudioClip CORPSE_DIE_WEAPON;

    public AudioClip SNOW_BALL;

    public AudioClip TURN_ON;
    public AudioClip TURN_OFF;

    public AudioClip PIPE_DRIP;
    public AudioClip PIPE_SPLASH;
    public AudioClip FLOW;
    
    public AudioClip SPAWN;
    public AudioClip ESCAPE;
    public AudioClip TIME_LEAP;
    //------------------------------------------------------------------------------
    // 其他
    //------------------------------------------------------------------------------
    private AudioSource _bgmAudioSource = null;
    private AudioSource _uiAudioSource = null;
    
    /// <summary>
    /// Volumes are applied when a sound starts and by SetVolume; they are not read again while a
    /// clip plays.
    /// </summary>
    private float _bgmVolume = 1f;
    private float _sfxVolume = 1f;

    /// <summary>
    /// Only records the flag; the zeroed volumes that muting causes are stored in _bgmVolume and
    /// _sfxVolume themselves.
    /// </summary>
    private bool _isMute = false;
    //------------------------------------------------------------------------------
    // GET和SET
    //------------------------------------------------------------------------------
    public float Get_bgmVolume(){
        return _bgmVolume;
    }
    public float Get_sfxVolume(){
        return _sfxVolume;
    }
    public bool Get_isMute(){
        return _isMute;
    }

    #region 播放
    private void Awake(){
        // Other components call GetInstance in their own Awake (DestroyBox.InitEvent does), so
        // registering here keeps that lookup cheap when this Awake runs first.
        Init();
    }
    // 初始化
    private void Init(){
        // 从根目录移动到当前GameObject，并跳过场景切换时的销毁
        transform.parent = null;
        // Parenting to null first is needed because DontDestroyOnLoad only applies to root
        // objects.
        DontDestroyOnLoad(this.gameObject);
        
        // 创建单例
        if(instance == null){
            // The first AudioSystem to wake becomes the instance; any later copy, such as one in a
            // reloaded scene, destroys its whole GameObject.
            instance = this;
        } 
        else if(instance != this){    
            // The duplicate has already been marked DontDestroyOnLoad just above, so its clips and
            // settings are dropped and the existing instance keeps playing.
            Destroy(this.gameObject);     
        }
    }
    #endregion

    #region Public方法
    // 播放音频
    public void Play(GameObject target, EventBase.EventType eventType){
        // Passes the normal pitch 1; only SNOW_BALL reads that pitch, all other object sounds force
        // pitch 1 and UI sounds use their own default.
        Play(target, eventType, 1);
    }
    // 播放音频
    /// <summary>
    /// 播放
    /// </summary>
    /// <param name="target">游戏物体</param>
    /// <param name="eventType">事件类型</param>
    /// <param name="pitch">音调</param>
    public void Play(GameObject target, EventBase.EventType eventType, float pitch = 1){
        // 先判断音源是在UICanvas、可移动gameObject上，还是背景物体上，再确定播放方式
        switch(eventType){
            #region 背景音乐
            // Event types not listed in this switch fall through without any effect, so a new
            // sound must be added here as well as in the matching Play* method.
            case EventBase.EventType.BGM_S1:
            case EventBase.EventType.BGM_S2:
            case EventBase.EventType.BGM_S3:
            case EventBase.EventType.BGM_MAIN_MENU:
                PlayBGM(eventType);
                break;
            #endregion

            #region UI
            case EventBase.EventType.UI_MOVE:
            case EventBase.EventType.UI_PRESS:
            case EventBase.EventType.UI_OPEN_MENU:
            case EventBase.EventType.UI_CLOSE_MENU:
            case EventBase.EventType.UI_SLIDER:
            // TIME_LEAP goes through the shared non-positional UI source rather than a per-object
            // one, so it interrupts any menu sound that is playing.
            case EventBase.EventType.TIME_LEAP:
                PlayOnUI(eventType);
                break;
            #endregion
            #region GameObject
            case EventBase.EventType.PRI_WALK:
            case EventBase.EventType.PRI_SWIM:
            case EventBase.EventType.PRI_JUMP:
            case EventBase.EventType.PRI_LAND:
            case EventBase.EventType.PRI_OVER_SPEED:
            case EventBase.EventType.PRI_IN_WATER:
            case EventBase.EventType.BOX_BREAK:
            case EventBase.EventType.BOX_RESET:
            case EventBase.EventType.ICE_BREAK:
            case EventBase.EventType.FREEZE_BEAM:
            case EventBase.EventType.WIND_ZONE:
            case EventBase.EventType.CORPSE_DIE_FALLEN:
            case EventBase.EventType.CORPSE_DIE_FROZEN:
            case EventBase.EventType.CORPSE_DIE_DROWN:
            case EventBase.EventType.CORPSE_DIE_WEAPON:
            case EventBase.EventType.TURN_ON:
            case EventBase.EventType.TURN_OFF:
            case EventBase.EventType.PIPE_DRIP:
            case EventBase.EventType.PIPE_SPLASH:
            case EventBase.EventType.FLOW:
            case EventBase.EventType.SPAWN:
            case EventBase.EventType.ESCAPE:
                // Every object sound except SNOW_BALL ignores the caller's pitch, so a pitch left
                // behind on a reused child source is reset to 1 on the next call.
                PlayOnObject(target, eventType, 1); // 这里是1
                break;
            // 雪球扔出去时音调会变化，于是添加额外的声明
            case EventBase.EventType.SNOW_BALL:
                // Only this case forwards pitch. A pitch of 1.5 makes the SNOW_BALL child source
                // play one and a half times faster and higher.
                PlayOnObject(target, eventType, pitch);
                break;
            #endregion
        }
    }
    #endregion

    #region 私有实现
    // 播放背景音乐
    public void PlayBGM(EventBase.EventType eventType){
        // The switch replaces this value for the four BGM types that Play routes here; PlayBGM is
        // public, so other callers should pass only those four.
        AudioClip clip = new AudioClip();
        switch(eventType){
            case EventBase.EventType.BGM_MAIN_MENU:
                clip = BGM_MAIN_MENU;
                break;
            case EventBase.EventType.BGM_S1:
                clip = BGM_S1;
                break;
            case EventBase.EventType.BGM_S2:
                clip = BGM_S2;
                break;
            case EventBase.EventType.BGM_S3:
                clip = BGM_S3;
                break;
        }
        
        // On the first call the source is built and started with the current _bgmVolume. After
        // that, volume changes reach it only through SetVolume.
        if(_bgmAudioSource == null){
            _bgmAudioSource = Instantiate(_audioSourcePrefab);
            _bgmAudioSource.gameObject.name = "BGM";
            _bgmAudioSource.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
            _bgmAudioSource.transform.parent = transform;
            // spatialBlend 0 makes the music fully 2D, so the listener's position has no effect on
            // it.
            _bgmAudioSource.spatialBlend = 0f;
            _bgmAudioSource.clip = clip;
            _bgmAudioSource.volume = _bgmVolume;
            _bgmAudioSource.Play();
        } else if(_bgmAudioSource.clip != clip){ // 若之前已经创建了这个物体就更换
            // The pitch is left as it is, so if PlaybackBGM set it to -2, a new track also plays
            // backwards until RecoverPlay runs.
            _bgmAudioSource.Stop();
            _bgmAudioSource.clip = clip;
            _bgmAudioSource.Play();
        }
    }
    // 播放在UICanvas上的组件
    private void PlayOnUI(EventBase.EventType eventType, float pitch = 1f){
        AudioClip clip = new AudioClip();
        switch(eventType){
            case EventBase.EventType.UI_MOVE:
                clip = UI_MOVE;
                break;
            case EventBase.EventType.UI_PRESS:
                clip = UI_PRESS;
                break;
            case EventBase.EventType.UI_OPEN_MENU:
                clip = UI_OPEN_MENU;
                break;
            case EventBase.EventType.UI_CLOSE_MENU:
                clip = UI_CLOSE_MENU;
                break;
            case EventBase.EventType.UI_SLIDER:
                clip = UI_SLIDER;
                break;
            case EventBase.EventType.TIME_LEAP:
                clip = TIME_LEAP;
                break;
        }
        // Unlike PlayBGM, this path always stops and restarts, even for the same clip, so holding
        // a slider replays UI_SLIDER from the start on each call.
        if(_uiAudioSource == null){
            _uiAudioSource = Instantiate(_audioSourcePrefab);
            _uiAudioSource.gameObject.name = "UI_Audio";
            _uiAudioSource.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
            _uiAudioSource.transform.parent = transform;
            _uiAudioSource.loop = false;
            _uiAudioSource.spatialBlend = 0f; // 2D音效
            _uiAudioSource.clip = clip;
        } else{
            _uiAudioSource.Stop();
            _uiAudioSource.clip = clip;
        }
        // Volume and pitch are set on every call, so a change to _sfxVolume takes effect from the
        // next UI sound even if SetVolume missed this source.
        _uiAudioSource.volume = _sfxVolume;
        _uiAudioSource.pitch = pitch;
        _uiAudioSource.Play();
    }
    // 播放在游戏物体上的组件，查找指定音源，若没有则创建
    private void PlayOnObject(GameObject target, EventBase.EventType eventType, float pitch = 1){
        // The enum name is the lookup key: a target gets one child source per event type, named
        // for example "PRI_WALK", and later calls find it by that name.
        string eventString = eventType.ToString();

        // 查找的子物体有的附属于别的物体，直接找有可能为空
        // 查找音源
        AudioSource audioFind = new AudioSource();
        Transform transformFind = target.transform;
        // Wind sounds live under the target's child "Back", so both the lookup and the parent of a
        // new source use that child instead of the target.
        if (eventType == EventBase.EventType.WIND_ZONE) {
            transformFind = transformFind.FindChild("Back");
        }
        // Only direct children are searched, so a source created for this event on another branch
        // of the hierarchy is not found.
        Transform childFind = transformFind.FindChild(eventString);

        // 如果已创建音源
        if (childFind) {
            audioFind = childFind.GetComponent<AudioSource>();
            audioFind.volume = _sfxVolume;
            audioFind.pitch = pitch;
            // A sound that is still playing is not restarted. Repeated PRI_WALK calls let the step
            // clip finish, but its volume and pitch are updated right away.
            if (audioFind.isPlaying == false) {
                audioFind.Play();
            }
        }
        // 没有创建音源
        else {
            // 实例一个音源
            audioFind = Instantiate(_audioSourcePrefab);
            audioFind.gameObject.name = eventString;
            // Parenting makes the source follow the target, so spatial sounds keep coming from the
            // moving object.
            audioFind.transform.parent = transformFind; // 缩放、旋转等信息也会更新
            // The prefab is instantiated at its own position, so it has to be moved onto the
            // parent to sound from the right place.
            audioFind.transform.position = transformFind.position; // 位置也需要更新
            audioFind.loop = false;

            // 设置属性
            audioFind.spatialBlend = 1f; // 3D音效
            switch(eventType){
                case EventBase.EventType.PRI_WALK:
                case EventBase.EventType.PRI_SWIM:
                case EventBase.EventType.PRI_JUMP:
                case EventBase.EventType.PRI_LAND:
                case EventBase.EventType.PRI_OVER_SPEED:
                case EventBase.EventType.PRI_IN_WATER:
                case EventBase.EventType.CORPSE_DIE_FALLEN:
                case EventBase.EventType.CORPSE_DIE_FROZEN:
                case EventBase.EventType.CORPSE_DIE_DROWN:
                case EventBase.EventType.CORPSE_DIE_WEAPON:
                case EventBase.EventType.TURN_ON:
                case EventBase.EventType.TURN_OFF:
                case EventBase.EventType.SPAWN:
                case EventBase.EventType.ESCAPE:
                    audioFind.spatialBlend = 0f; // 2D音效
                    break;
            }

            // 播放
            AudioClip clip = new AudioClip();
            switch(eventType){
                case EventBase.EventType.TURN_ON:
                    clip = TURN_ON;
                    break;
                case EventBase.EventType.TURN_OFF:
                    clip = TURN_OFF;
                    break;

                case EventBase.EventType.PRI_WALK:
                    clip = PRI_WALK;
                    break;
                case EventBase.EventType.PRI_SWIM:
                    clip = PRI_SWIM;
                    break;
                case EventBase.EventType.PRI_JUMP:
                    clip = PRI_JUMP;
                    break;
                case EventBase.EventType.PRI_LAND:
                    clip = PRI_LAND;
                    break;
                case EventBase.EventType.PRI_OVER_SPEED:
                    clip = PRI_OVER_SPEED;
                    break;
                case EventBase.EventType.PRI_IN_WATER:
                    clip = PRI_IN_WATER;
                    break;

                case EventBase.EventType.CORPSE_DIE_FALLEN:
                    clip = CORPSE_DIE_FALLEN;
                    break;
                case EventBase.EventType.CORPSE_DIE_FROZEN:
                    clip = CORPSE_DIE_FROZEN;
                    break;
                case EventBase.EventType.CORPSE_DIE_DROWN:
                    clip = CORPSE_DIE_DROWN;
                    break;
                case EventBase.EventType.CORPSE_DIE_WEAPON:
                    clip = CORPSE_DIE_WEAPON;
                    break;
                
                case EventBase.EventType.SPAWN:
                    clip = SPAWN;
                    break;
                case EventBase.EventType.ESCAPE:
                    clip = ESCAPE;
                    break;

                case EventBase.EventType.BOX_BREAK:
                    clip = BOX_BREAK;
                    break;
                case EventBase.EventType.BOX_RESET:
                    clip = BOX_RESET;
                    break;
                case EventBase.EventType.ICE_BREAK:
                    clip = ICE_BREAK;
                    break;
                case EventBase.EventType.FREEZE_BEAM:
                    clip = FREEZE_BEAM;
                    break;
                case EventBase.EventType.WIND_ZONE:
                    clip = WIND_ZONE;
                    break;
                
                case EventBase.EventType.SNOW_BALL:
                    clip = SNOW_BALL;
                    break;

                case EventBase.EventType.PIPE_DRIP:
                    clip = PIPE_DRIP;
                    break;
                case EventBase.EventType.PIPE_SPLASH:
                    clip = PIPE_SPLASH;
                    break;
                case EventBase.EventType.FLOW:
                    clip = FLOW;
                    break;
            }
            // The clip is assigned only when the child is created; the branch above reuses
            // whatever clip that child already holds.
            audioFind.clip = clip;
            audioFind.volume = _sfxVolume;
            audioFind.pitch = pitch;
            audioFind.Play();
        }
    }
    #endregion

    // 音频倒着播放
    #region 音频倒着播放
    public void PlaybackBGM(){
        // A pitch of -2 plays the music backwards at twice normal speed. Calls before the BGM
        // source exists, or while it is already reversed, do nothing.
        if(_bgmAudioSource == null || _bgmAudioSource.pitch == -2f){
            return;
        }
        _bgmAudioSource.pitch = -2f;
    }
    public void RecoverPlay(){
        // Sets forward playback at normal speed again; any pitch other than 1, not only -2, is
        // reset.
        if(_bgmAudioSource == null || _bgmAudioSource.pitch == 1f){
            return;
        }
        _bgmAudioSource.pitch = 1f;
    }
    #endregion


    #region Set和Get
    /// <summary>
    /// 更新音量设置
    /// <param name="bgmV">bgm音量</param>
    /// <param name="sfxV">音效音量</param>
    /// <param name="isMute">是否静音</param>
    /// </summary>
    public void SetVolume(float bgmV, float sfxV, bool isMute){
        // Muting overwrites the stored volumes with 0, so unmuting needs the caller to pass real
        // bgmV and sfxV values again; passing isMute false alone leaves them at whatever was
        // stored.
        _isMute = isMute;
        if(isMute == true){
            bgmV = 0f;
            sfxV = 0f;
        }
        // Sources are touched only when the value really changes, so calling again with the same
        // settings costs nothing.
        if(bgmV != _bgmVolume){
            _bgmVolume = bgmV;
            if(_bgmAudioSource){
                _bgmAudioSource.volume = _bgmVolume;
            }
        }
        if(sfxV != _sfxVolume){
            _sfxVolume = sfxV;
            // FindObjectsOfType returns only active sources in loaded scenes. Child sources under
            // inactive targets keep their old volume until PlayOnObject sets it on their next
            // play.
            AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
            for(int i = 0; i < audioSources.Length; i++){
                // The music is singled out by its object name, so any other source named "BGM" is
                // also skipped and keeps its volume.
                if(audioSources[i].gameObject.name != "BGM"){ // 背景音乐单独使用bgm音量，其余音源设置为音效音量
                    audioSources[i].volume = _sfxVolume;
                }
            }
            // This source was already reached by the scene-wide search if it was active; setting
            // it here also covers an inactive one.
            if(_uiAudioSource){
                _uiAudioSource.volume = _sfxVolume;
            }
        }
    }
    #endregion
}
