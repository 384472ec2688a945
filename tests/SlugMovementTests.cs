/*
 * Exercises the slug's stretch-and-contract movement, its steering, its limit on head travel and
 * the saving and restoring of its state. Each test builds a fresh slug with Slug, then calls
 * Escalate and Contract directly and reads bone and slime-pool positions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SlugMovementTests : SceneTest {
	/// <summary>Ground, a SlimeManager and a slug of six bones a unit apart along z, head first at (x, 0, 0).</summary>
	static SlugMovement Slug(float x) {
		new GameObject().AddComponent<Collider>();
		new GameObject().AddComponent<SlimeManager>().slimePrefab = new GameObject();
		SlugMovement slug = new GameObject().AddComponent<SlugMovement>();
		slug.upCorrection = 0.5f;
		slug.bones = new GameObject[6];
		for (int i = 0; i < 6; i++)
			(slug.bones[i] = new GameObject()).transform.position = new Vector3(x, 0, -i);
		Frames();
		return slug;
	}

	[Fact]
	public void StretchThenContractMovesTheSlugForwardAndLeavesSlime() {
		SlugMovement slug = Slug(0);
		// Escalate moves only the head, to z=2, while bone 1 stays at -1.
		slug.Escalate(2);
		Near(new Vector3(0, 0, 2), slug.bones[0].transform.position);
		Near(new Vector3(0, 0, -1), slug.bones[1].transform.position);
		// Contract with true pulls the body up so bone i sits at 2-i. It drops slime at z=1 and
		// z=2, one per unit travelled, which leaves lastSlime.i at 1.
		slug.Contract(2, true);
		for (int i = 0; i < 6; i++)
			Near(new Vector3(0, 0, 2 - i), slug.bones[i].transform.position);
		Transform pool = SlimeManager.Instance.transform;
		Near(new Vector3(0, 0, 1), pool.GetChild(0).position);
		Near(new Vector3(0, 0, 2), pool.GetChild(1).position);
		Assert.Equal(1, SlimeManager.Instance.lastSlime.i);

		slug.Escalate(0.5f);
		// With false, the head ends back at 2 and the tail stays at -3, so the stretch is undone
		// rather than followed.
		slug.Contract(0.5f, false);
		Near(new Vector3(0, 0, 2), slug.bones[0].transform.position);
		Near(new Vector3(0, 0, -3), slug.bones[5].transform.position);
	}

	[Fact]
	public void SteerTurnsTheNextPointAboutTheGroundsNormalOnce() {
		SlugMovement slug = Slug(0);
		slug.CurrentSteer = 90;
		slug.Escalate(1);
		// A single Escalate consumes the steer, turning the path from +z to +x about the ground's
		// up normal. Two unit steps therefore put the head at (2,0,0), facing +x.
		Assert.Equal(0, slug.CurrentSteer);
		slug.Escalate(1);
		Near(new Vector3(2, 0, 0), slug.bones[0].transform.position);
		Near(Vector3.right, slug.bones[0].transform.forward);
	}

	[Fact]
	public void HeadStopsWhereThePathsMemoryEnds() {
		SlugMovement slug = Slug(0);
		slug.Escalate(0.5f);
		slug.Contract(0.5f, true);
		// From bones at 0.5-i, a request of 100 moves the head only 5 units, to 5.5, and the tail
		// stays at -4.5.
		slug.Escalate(100);
		Near(new Vector3(0, 0, 5.5f), slug.bones[0].transform.position);
		Near(new Vector3(0, 0, -4.5f), slug.bones[5].transform.position);
	}

	[Fact]
	public void StateAsJsonPlacesASecondSlugAndItsLastSlime() {
		SlugMovement first = Slug(0);
		first.CurrentSteer = 30;
		first.Escalate(2.5f);
		first.Contract(1, true);
		Vector3[] bones = first.bones.Select(b => b.transform.position).ToArray();
		SlimeManager.SlimeData last = SlimeManager.Instance.lastSlime;
		string json = JsonUtility.ToJson(first.state);

		// Clearing the loop removes the first slug and its pool. The second slug starts at x=10,
		// so matching positions can only come from the assigned state, which places the bones and
		// the last slime at once.
		PlayerLoop.Clear();
		SlugMovement second = Slug(10);
		second.state = JsonUtility.FromJson<SlugMovement.SlugState>(json);
		for (int i = 0; i < 6; i++)
			Near(bones[i], second.bones[i].transform.position);
		Near(last.p, SlimeManager.Instance.transform.GetChild(last.i).position);
	}
}
