// Stand-in for PUN's room and player types (RoomInfo, Room, RoomOptions, TypedLobby, PhotonPlayer, DisconnectCause): the state the in-process server keeps.
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class RoomInfo
{
	protected readonly Hashtable properties = new Hashtable();
	protected int maxPlayers;
	protected bool visible;

	internal RoomInfo(string name)
	{
		Name = name;
	}

	public string Name { get; private set; }

	public Hashtable CustomProperties
	{
		get { return properties; }
	}

	public string ToStringFull()
	{
		string props = string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
		return "Room: '" + Name + "' " + (visible ? "visible" : "hidden") + " 1/" + maxPlayers + " players, customProps: {" + props + "}";
	}
}

public class Room : RoomInfo
{
	internal Room(string name, RoomOptions options) : base(name)
	{
		maxPlayers = options.MaxPlayers;
		visible = options.IsVisible;
		if (options.CustomRoomProperties != null) Merge(properties, options.CustomRoomProperties);
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		Merge(properties, propertiesToSet);
	}

	// A null value removes the key, as on the Photon server.
	internal static void Merge(Hashtable target, Hashtable changes)
	{
		if (changes == null) return;
		foreach (var pair in changes)
		{
			if (pair.Value == null) target.Remove(pair.Key);
			else target[pair.Key] = pair.Value;
		}
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby { }

public class PhotonPlayer
{
	readonly Hashtable properties = new Hashtable();

	internal PhotonPlayer(int id)
	{
		ID = id;
	}

	internal int ID { get; private set; }

	public Hashtable CustomProperties
	{
		get { return properties; }
	}

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		Room.Merge(properties, propertiesToSet);
	}
}

public enum DisconnectCause { ExceptionOnConnect }
