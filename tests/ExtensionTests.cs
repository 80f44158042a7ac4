using CodeStage.AntiCheat.ObscuredTypes;
using ExtensionPlugins;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ExtensionTests
{
	public class Saved
	{
		[JsonConverter(typeof(ToInt))]
		public ObscuredInt Gold = 0;
		[JsonConverter(typeof(ToString))]
		public ObscuredString Name = "";
	}

	public ExtensionTests()
	{
		// The loop, Time and the singletons are static and shared, so each test starts from a
		// reset with one fresh Extension, and the assembly runs the tests one at a time.
		PlayerLoop.Reset();
		new GameObject("Extension").AddComponent<Extension>();
	}

	[Fact]
	public void WaitAndDoFiresAfterItsTime()
	{
		bool done = false;
		Extension.Instance.WaitAndDo(0.5f, () => done = true);
		// Nine ticks make 0.45 s, short of 0.5 s; the tenth reaches it.
		for (int i = 0; i < 9; i++) PlayerLoop.Tick(0.05f);
		Assert.False(done);
		PlayerLoop.Tick(0.05f);
		Assert.True(done);
	}

	[Fact]
	public void WaitAndDoIgnoringTimeScaleRunsWhilePaused()
	{
		bool scaled = false, unscaled = false;
		Time.timeScale = 0f;
		Extension.WaitAndDo(0.2f, () => scaled = true, Extension.Instance);
		Extension.WaitAndDo(0.2f, () => unscaled = true, Extension.Instance, true);
		// With timeScale 0, scaled time stays put, while six 0.05 s ticks give 0.3 s of unscaled
		// time, past the 0.2 s wait.
		for (int i = 0; i < 6; i++) PlayerLoop.Tick(0.05f);
		Assert.True(unscaled);
		Assert.False(scaled);
	}

	[Fact]
	public void PooledObjectReturnsAfterItsTimer()
	{
		var prefab = PlayerLoop.BuildAsset(() => new GameObject("Bullet"));
		Extension.Instance.CreateGameObjectPool("bullets", prefab, 1);
		GameObject bullet = Extension.Instance.GetGameObjectInPool("bullets", 0.3f);
		Assert.True(bullet.activeSelf);
		Assert.Null(Extension.Instance.GetGameObjectInPool("bullets"));
		// Seven ticks make 0.35 s, past the 0.3 s timer, so the pool's only object comes back.
		for (int i = 0; i < 7; i++) PlayerLoop.Tick(0.05f);
		Assert.False(bullet.activeSelf);
		Assert.Same(bullet, Extension.Instance.GetGameObjectInPool("bullets"));
	}

	[Fact]
	public void JsonRoundTripKeepsObscuredValues()
	{
		string json = new Saved { Gold = 1234, Name = "Hero" }.SerializeObject();
		Assert.Equal("{\"Gold\":1234,\"Name\":\"Hero\"}", json);
		Saved back = json.DeserializeObject<Saved>();
		Assert.Equal(1234, (int)back.Gold);
		Assert.True(back.Name == "Hero");
	}

	[Fact]
	public void AddChildAndClearAllChilds()
	{
		var parent = new GameObject("List");
		var item = PlayerLoop.BuildAsset(() => new GameObject("Item"));
		GameObject child = parent.AddChild(item);
		Assert.Same(parent.transform, child.transform.parent);
		Assert.Same(child, parent.GetChildByName("Item(Clone)"));
		parent.ClearAllChilds();
		PlayerLoop.Tick(0.05f);
		Assert.Equal(0, parent.transform.childCount);
	}
}
