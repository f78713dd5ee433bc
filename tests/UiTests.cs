/*
 * Builds GameObjects and components in code and checks several UI behaviours: SpinAndMouse
 * rotation and drag, DragTableObjManager row visibility, UIChangeWidgetDepth raising depths while
 * checked, and UIWidgetGroup's colour, activation and lookup. AssertTurnedAboutY compares a
 * rotation with a pure turn about Y to four decimal places. Child makes a named child under a
 * parent and adds a component to it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// J12 SpinAndMouse, J2 DragTableObjManager, J15 UIChangeWidgetDepth, J16 UIWidgetGroup: built as a scene is.
public class UiTests
{
	static void AssertTurnedAboutY(float degrees, Quaternion rotation)
	{
		// A turn of d degrees about Y is (0, sin(d/2), 0, cos(d/2)), and d·π/360 is d/2 in
		// radians. For 36 degrees, y ≈ 0.309 and w ≈ 0.951.
		double half = degrees * Math.PI / 360.0;
		Assert.Equal(0.0, rotation.x, 4);
		Assert.Equal(Math.Sin(half), rotation.y, 4);
		Assert.Equal(0.0, rotation.z, 4);
		Assert.Equal(Math.Cos(half), rotation.w, 4);
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent<T>();
	}

	[Fact]
	public void SpinTurnsTheObjectAndDragTurnsTheTarget()
	{
		GameObject go = new GameObject("spin");
		SpinAndMouse spin = go.AddComponent<SpinAndMouse>();
		GameObject target = new GameObject("target");
		spin.target = target.transform;
		// Reaching 36 degrees in ten 0.1 s frames means 36 degrees per second about Y.
		Host.Frames(10, 0.1f);
		AssertTurnedAboutY(36f, go.transform.rotation);

		UICamera.currentTouch = new UICamera.MouseOrTouch();
		// A 20-pixel drag to the right turns the target by -10 degrees about Y, and
		// clickNotification stays None.
		go.SendMessage("OnDrag", new Vector2(20f, 0f));
		AssertTurnedAboutY(-10f, target.transform.localRotation);
		Assert.Equal(UICamera.ClickNotification.None, UICamera.currentTouch.clickNotification);

		// While pressed the spin pauses, so the angle stays at 36. After release it resumes and
		// reaches 72.
		go.SendMessage("OnPress", true);
		Host.Frames(10, 0.1f);
		AssertTurnedAboutY(36f, go.transform.rotation);
		go.SendMessage("OnPress", false);
		Host.Frames(10, 0.1f);
		AssertTurnedAboutY(72f, go.transform.rotation);

		spin.enabled = false;
		Assert.Equal(Quaternion.identity, target.transform.localRotation);
		UnityEngine.Object.Destroy(go);
	}

	[Fact]
	public void WithARigidbodyTheSpinGoesThroughPhysicsOnly()
	{
		GameObject go = new GameObject("body");
		go.AddComponent<Rigidbody>();
		SpinAndMouse spin = go.AddComponent<SpinAndMouse>();
		Host.Frames(10, 0.1f);
		AssertTurnedAboutY(36f, go.transform.rotation);

		// With a Rigidbody the same 36 degrees is reached, and disabling resets the object's own
		// local rotation.
		spin.enabled = false;
		Assert.Equal(Quaternion.identity, go.transform.localRotation);
		UnityEngine.Object.Destroy(go);
	}

	static GameObject[] Table(int rows, int showObject, int controlLimit, float scroll)
	{
		GameObject table = new GameObject("table");
		GameObject[] children = Enumerable.Range(0, rows).Select(i => Child<UIWidget>(table, "row" + i).gameObject).ToArray();
		DragTableObjManager manager = new GameObject("manager").AddComponent<DragTableObjManager>();
		manager.ContainTable = table.AddComponent<UITable>();
		manager.ContainDragPanelScrollBar = new GameObject("bar").AddComponent<UIScrollBar>();
		manager.ShowObject = showObject;
		manager.SetControlLimit(controlLimit);
		// One frame runs after wiring and before the scroll value is set.
		Application.RunFrame(0.02f);
		manager.ContainDragPanelScrollBar.scrollValue = scroll;
		return children;
	}

	[Fact]
	public void OnlyShowObjectRowsAroundTheScrollAreActive()
	{
		// With 10 rows, 3 shown and scroll 0.5, the visible window centres on row 5.
		GameObject[] rows = Table(10, 3, 0, 0.5f);
		Assert.Equal(new[] { 4, 5, 6 }, Enumerable.Range(0, 10).Where(i => rows[i].activeSelf));
	}

	[Fact]
	public void ControlLimitCapsTheRowsThatFollowTheScroll()
	{
		GameObject[] rows = Table(10, 3, 4, 1f);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, Enumerable.Range(0, 10).Where(i => rows[i].activeSelf));
	}

	[Fact]
	public void CheckedBoxRaisesChildDepthsAndRestoresThem()
	{
		GameObject box = new GameObject("box");
		UICheckbox checkbox = box.AddComponent<UICheckbox>();
		UIWidget label = Child<UIWidget>(box, "label");
		label.depth = 5;
		UIWidget icon = Child<UIWidget>(box, "icon");
		icon.depth = 2;
		icon.gameObject.SetActive(false);
		// plus is added to every child widget's depth while checked, inactive ones included, and
		// removed when unchecked.
		box.AddComponent<UIChangeWidgetDepth>().plus = 3;

		checkbox.isChecked = true;
		Assert.Equal(new[] { 8, 5 }, new[] { label.depth, icon.depth });
		checkbox.isChecked = false;
		Assert.Equal(new[] { 5, 2 }, new[] { label.depth, icon.depth });

		GameObject plain = new GameObject("plain");
		// On an object without a UICheckbox the added component does not stay.
		plain.AddComponent<UIChangeWidgetDepth>();
		Assert.Null(plain.GetComponent<UIChangeWidgetDepth>());
	}

	[Fact]
	public void WidgetGroupTintsSetsAndFindsItsWidgetsByName()
	{
		GameObject root = new GameObject("group");
		UIWidget a = Child<UIWidget>(root, "a");
		a.color = new Color(0.5f, 1f, 1f, 1f);
		UIWidget b = Child<UIWidget>(root, "b");
		b.gameObject.SetActive(false);

		// Get returns the same group for the same root, and widgets includes inactive children in
		// child order.
		UIWidgetGroup group = UIWidgetGroup.Get(root);
		Assert.Same(group, UIWidgetGroup.Get(root));
		Assert.Equal(new[] { a, b }, group.widgets);
		Assert.Same(b, group.GetWidget<UIWidget>("b"));

		Color half = new Color(0.5f, 0.5f, 0.5f, 1f);
		group.SetColor(half);
		// SetColor multiplies each widget's original colour, not its current one. So applying half
		// twice still gives red 0.5 × 0.5 = 0.25.
		group.SetColor(half);
		Assert.Equal(new Color(0.25f, 0.5f, 0.5f, 1f), a.color);
		group.SetColor("b", new Color(0f, 0f, 1f, 1f));
		Assert.Equal(new Color(0f, 0f, 1f, 1f), b.color);
		group.SetActive("b", true);
		Assert.True(b.gameObject.activeSelf);
		// Without a name, SetActive switches the root object itself.
		group.SetActive(false);
		Assert.False(root.activeSelf);

		// Unknown names only log a warning that names the missing widget.
		string log = Host.Log(delegate
		{
			group.SetColor("missing", half);
			group.SetActive("missing", true);
		});
		Assert.Contains("SetColor Warning - can't find missing", log);
		Assert.Contains("SetActive Warning - can't find missing", log);
	}
}
