/*
 * Answers sprites by id from a singleton that survives scene loads, with one cache per kind of
 * art. The list getters take the ids from the matching ServiceXML list, in that list's order, and
 * map each through GetSprite with their kind's cache; the single getters pass the id straight
 * through. The same id asked twice of one kind gives the same Sprite object, while the same id
 * under two kinds gives two separate sprites. The caches live as long as the singleton and are
 * never emptied.
 */
using System.Collections.Generic;
using UnityEngine;

// There is no art: every lookup by id answers a blank sprite named after that id, made once and kept.
// Each kind of art (coloured and black-and-white previews, flags, skins...) keeps its own sprites.
public class ServiceSprites : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; reading it before that answers null.
    /// </summary>
    public static ServiceSprites Instance { get; private set; }

    /// <summary>
    /// Each dictionary maps an id to its sprite for one kind of art only, so a team preview and a
    /// team skin never share an entry.
    /// </summary>
    private readonly Dictionary<string, Sprite> teamColoredPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> teamBWPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> crazyTeamColoredPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> crazyTeamBWPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> ballColoredPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> ballBWPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> fieldColoredPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> fieldBWPreviews = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> eplLogos = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> flags = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> eplTeams = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> eplFlagOutlines = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> teamSkins = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, Sprite> zombieSkins = new Dictionary<string, Sprite>();

    private void Awake()
    {
        // A duplicate is destroyed and its caches are never filled.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Element i belongs to ServiceXML.teams[i]; the coloured and black-and-white lists come from
    /// the same ids, so they have equal length and line up.
    /// </summary>
    public List<Sprite> GetTeamColoredPreviews()
    {
        return GetSprites(teamColoredPreviews, TeamIds());
    }

    public List<Sprite> GetTeamBWPreviews()
    {
        return GetSprites(teamBWPreviews, TeamIds());
    }

    public List<Sprite> GetCrazyTeamColoredPreviews()
    {
        return GetSprites(crazyTeamColoredPreviews, CrazyTeamIds());
    }

    public List<Sprite> GetCrazyTeamBWPreviews()
    {
        return GetSprites(crazyTeamBWPreviews, CrazyTeamIds());
    }

    public List<Sprite> GetBallColoredPreviews()
    {
        return GetSprites(ballColoredPreviews, BallIds());
    }

    public List<Sprite> GetBallBWPreviews()
    {
        return GetSprites(ballBWPreviews, BallIds());
    }

    public List<Sprite> GetFieldColoredPreviews()
    {
        return GetSprites(fieldColoredPreviews, FieldIds());
    }

    public List<Sprite> GetFieldBWPreviews()
    {
        return GetSprites(fieldBWPreviews, FieldIds());
    }

    public List<Sprite> GetEPLLogos()
    {
        return GetSprites(eplLogos, EPLTeamIds());
    }

    /// <summary>
    /// The id is not checked against any XML list, so any string gets a sprite.
    /// </summary>
    public Sprite GetFlag(string id)
    {
        return GetSprite(flags, id);
    }

    public Sprite GetEPLTeam(string id)
    {
        return GetSprite(eplTeams, id);
    }

    public Sprite GetEPLFalgOutline(string id)
    {
        return GetSprite(eplFlagOutlines, id);
    }

    public Sprite GetTeamSkinByName(string name)
    {
        return GetSprite(teamSkins, name);
    }

    public Sprite GetZombieSkinByName(string name)
    {
        return GetSprite(zombieSkins, name);
    }

    private List<string> TeamIds()
    {
        // ConvertAll builds a fresh list on every call, so ids added to ServiceXML later are
        // picked up.
        return ServiceXML.Instance.teams.ConvertAll(t => t.id);
    }

    private List<string> CrazyTeamIds()
    {
        return ServiceXML.Instance.crazyTeams.ConvertAll(t => t.id);
    }

    private List<string> BallIds()
    {
        return ServiceXML.Instance.balls.ConvertAll(b => b.id);
    }

    private List<string> FieldIds()
    {
        return ServiceXML.Instance.fields.ConvertAll(f => f.id);
    }

    private List<string> EPLTeamIds()
    {
        return ServiceXML.Instance.eplTeams.ConvertAll(t => t.id);
    }

    /// <summary>
    /// A new list each call, but its sprites are the cached ones; a null id yields a null entry, so
    /// positions still match the ids.
    /// </summary>
    private List<Sprite> GetSprites(Dictionary<string, Sprite> sprites, List<string> ids)
    {
        List<Sprite> result = new List<Sprite>();
        foreach (string id in ids)
        {
            result.Add(GetSprite(sprites, id));
        }
        return result;
    }

    private Sprite GetSprite(Dictionary<string, Sprite> sprites, string id)
    {
        // A null key would make TryGetValue throw, so null is answered before the lookup.
        if (id == null)
        {
            return null;
        }

        Sprite sprite;
        if (!sprites.TryGetValue(id, out sprite))
        {
            // A 1x1 RGB24 texture without mipmaps, pivot at the centre, 100 pixels per unit, so
            // the sprite is 0.01 units wide.
            sprite = Sprite.Create(new Texture2D(1, 1, TextureFormat.RGB24, false), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = id;
            // Add runs only after a missed lookup, so it never meets a duplicate key.
            sprites.Add(id, sprite);
        }
        return sprite;
    }
}
