/*
 * Shows floating text above a scene object. Doit places it 1.5 units above the object with id, or
 * above the stored pos if that id is not found, turns it to the main camera's forward, sets text
 * and colour, then queues fade and rise tweens. It fades in over 0.2 s while moving over 0.3 s,
 * then after a 0.6 s delay fades out over 0.2 s during a second 0.3 s move. The object returns to
 * the pool after 0.9 s, which Doit also returns.
 */
using UnityEngine;
public class Popblood : UIBase
{
	internal int id;
	internal string str;
	internal string color;
	internal Vector3 pos;
	private float waittime = 0.6f;
	private float showtime = 0.3f;
	private float hidetime = 0.3f;
	public float Doit()
	{
		// Cancels tweens from an earlier use of this pooled object before new ones are queued.
		AnimSystem.StopAnim(gameObject, false);

		SceneObject _target = LorvaLor.GetInstence().GetObjectID(id);
		if (_target != null)
		{
			pos = LorvaLor.GetInstence().GetObjectID(id).transform.position;
		}

		transform.position = pos + Vector3.up * 1.5f;
		if (Camera.main != null)
			transform.forward = Camera.main.transform.forward;

		Color color;
		ColorUtility.TryParseHtmlString("#FF800000", out color);
		GetTextMesh("Popblood").color = color;

		SetMeshText("Popblood", str);

		transform.gameObject.SetActive(true);
        AnimSystem.AlphaTo(gameObject,
                        0, 1,
                        showtime-0.1f, 0.0f,
                        InterpType.Default,
                        false, 
                        RepeatType.Once, -1,
                        true,

                        null,null);

        AnimSystem.Move(
                gameObject,
                null,
                transform.position + Vector3.up * 1.5f,
                0, showtime,
                true, InterpType.InOutBack, false,
                RepeatType.Once, -1,
                null,
                null
                );

        AnimSystem.AlphaTo(gameObject,
                        1, 0,
                        hidetime - 0.1f, waittime,
                        InterpType.Default,
                        false,
                        RepeatType.Once, -1,
                        true,

                        null, null);

        AnimSystem.Move(
                gameObject,
                null,
                transform.position + Vector3.up * 1.5f,
                waittime, hidetime,
                true, InterpType.InOutBack, false,
                RepeatType.Once, -1,
                null,
                null
                );
        GameObjectManager.DestroyGameObjectByPool(gameObject, waittime + hidetime);

		return waittime + hidetime;
	}
}
