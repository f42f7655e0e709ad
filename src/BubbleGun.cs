/*
 * Controls one shot bubble in a Unity bubble-shooter. While the mouse is held above the gun,
 * Update redraws a dotted aim line that bounces off the side walls, and records its end in
 * lastAimPos and the top border or bubble it reached in lastAimTouch. On release it posts a type 7
 * event and launches the bubble along angle, reflecting off walls, until it reaches that target.
 * findPosition then snaps it to a grid slot, turns it into a Bubble, appends it to
 * Ctrl.Inst.sprites and posts a type 0 event. Leaving the field instead posts events and destroys
 * the object; all shared state goes through the Ctrl.Inst singleton.
 */
using UnityEngine;
using System.Collections;

public class BubbleGun : MonoBehaviour {
	/* PUBLIC */
	public bool ballIsActive = false;  // Если true, то шар уже вылетел и его не трогаем.
	public int prefType;
	public ArrayList cur_events; // Текущие события в этом кадре.
	
	
	/* ПРИВАТ */
	private float b_width;
	private float speed;
	/// <summary>
	/// Own copy of the position, advanced each frame and written back to transform; seeded from
	/// transform in Start.
	/// </summary>
	private float x;
	private float y;
	private float minAngle;
	private float maxAngle;
	/// <summary>
	/// Set when a shot whose aim line ended after a wall bounce reaches that line's last dot; only
	/// then may OnTriggerEnter2D attach the bubble to whatever it touches.
	/// </summary>
	private bool postAngleBubble;
	/// <summary>
	/// Degrees, 0 pointing right and 90 straight up; while aiming it is clamped to [minAngle,
	/// maxAngle].
	/// </summary>
	private float angle;
	/// <summary>
	/// Null when the aim line stopped three steps after a wall bounce rather than on an object.
	/// </summary>
	private GameObject lastAimTouch;
	private Vector3 lastAimPos;
	private Vector3 lastXpos;
	private bool mouseDown;
	private Vector2 tmpPos;
	private ArrayList aims;
	private GameObject aim;
	private Object aimPref;
	/// <summary>
	/// Stays false for a prefType 8 shot until its trigger touches a border; until then leaving the
	/// field does not destroy it.
	/// </summary>
	private bool superToDestr;
	
	void Start () {
		ballIsActive = false;
		this.b_width = Ctrl.Inst.b_width;
		this.speed = 2f;
		this.minAngle = 25f;
		this.maxAngle = 165f;
		this.x = transform.position.x;
		this.y = transform.position.y;
		aims = new ArrayList();
		aimPref = Resources.Load("Prefabs/GunAim", typeof(GameObject));
	}
	
	void Update () {
		// Once the game has ended, both flight and aiming stop.
		if (Ctrl.Inst.END_GAME) {
			return;
		}
		
		// Выстрел.
		if (ballIsActive) {
			if (prefType != 8) { // Если пули в стены отскакивают, то пуля-бомба вылетит и бабахнет не долетев до стенки экрана.
				// Границы уровня.
				if (x - b_width/2 <= Ctrl.Inst.worldMinX) { // Левая граница.
					// Mirrors the direction across a vertical wall, so 30 degrees becomes 150; x
					// is pushed back inside so the next frame does not reflect again.
					angle = 180 - angle;
					x = Ctrl.Inst.worldMinX + b_width/2;
				} else if (x + b_width/2 >= Ctrl.Inst.worldMaxX) { // Правая граница.
					angle = 180 - angle;
					x = Ctrl.Inst.worldMaxX - b_width/2;
				}
			}
			if (lastAimTouch != null && prefType != 8) {
				// Пуля упирается в верхнюю границу.
				if (lastAimTouch.GetComponent<BorderTop>() != null) {
					if (lastAimTouch.transform.position.y - lastAimTouch.GetComponent<SpriteRenderer>().sprite.bounds.size.y / 2  <= transform.position.y + b_width) { // Пока что костыль.
						ballIsActive = false;
						findPosition(lastAimTouch.GetComponent<Collider2D>());
						return;
					}
				}
				
				// Пуля встретила пузырь.
				if (Vector2.Distance(transform.position, lastAimTouch.transform.position) <= b_width) {
					// A centre distance of at most one width means the shot touches the target
					// bubble.
					ballIsActive = false;
					findPosition(lastAimTouch.GetComponent<Collider2D>());
					return;
				}
			}
			// With no target object, arming postAngleBubble lets the next trigger contact decide
			// where the bubble sticks.
			if (lastAimTouch == null && Vector2.Distance(transform.position, lastAimPos) <= b_width/2) {
				postAngleBubble = true;
			}
			
			// Speed is 2 world units per second scaled by deltaTime, so the path does not depend
			// on frame rate.
			x = x + Time.deltaTime * speed * Mathf.Cos(degToRad(angle));
			// y grows with the sine: at 90 degrees the bubble goes straight up.
			y = y + Time.deltaTime * speed * Mathf.Sin(degToRad(angle));
			Vector3 pos = new Vector3(x, y, transform.position.z);
			transform.position = pos;
		}
		
		// Смерть пузыря.
		if (transform.position.y > 2 || transform.position.x < Ctrl.Inst.worldMinX || transform.position.x > Ctrl.Inst.worldMaxX) {
			// The bomb shot is not removed on leaving the field until superToDestr is set.
			if (prefType == 8 && superToDestr == false) {
				return;
			}
			Events e = new Events();
			e.type = 1;
			Ctrl.Inst.events.Add(e);
			
			Events next = new Events();
			next.type = 9; // Оповещаем перестраивание оставшихся выстрелов.
			Ctrl.Inst.events.Add(next);
			Events er = new Events();
			er.type = 10; // Перестраиваем префаб выстрела.
			Ctrl.Inst.events.Add(er);
			
			// A super bomb also sends type 81, which stops its flight sound.
			if (prefType == 8) {
				Events stopSound = new Events();
				stopSound.type = 81; // Костыль, чтобы открытые префабы все же взрывались.
				Ctrl.Inst.events.Add(stopSound);
			}
			
			// Returning right after Destroy keeps the aiming code below from running on this
			// object in the same frame.
			Destroy(gameObject);
			return;
		}
		
		// Обработка прицеливания.
		if (Input.GetMouseButtonDown(0) && ballIsActive == false) {
			// A press arms aiming only while no shot is in flight.
			mouseDown = true;
		}
		if (Input.GetMouseButtonUp(0)) {
			// A release with no matching press on this object is ignored.
			if (mouseDown == false) {
				return;
			}
			mouseDown = false;
			foreach (GameObject item in aims) {
				Destroy(item);
			}
			aims.Clear();
			if (ballIsActive == false) {
				Events em = new Events();
				em.type = 7;
				em.prefType = prefType;
				Ctrl.Inst.events.Add(em); // Вывод одного свежего блока.
				// The enclosing check guarantees ballIsActive is false here, so this always sets
				// it to true.
				ballIsActive = !ballIsActive;
			}
		}
		// The whole aim line is destroyed and rebuilt every frame the button is held.
		if (mouseDown) {
			foreach (GameObject item in aims) {
				Destroy(item);
			}
			aims.Clear();
			
			Vector3 mouseClickPos = Input.mousePosition;
			mouseClickPos = Camera.main.ScreenToWorldPoint(mouseClickPos);
			// A pointer below the gun's lower edge cancels aiming; inside the gun's vertical band
			// it must also stay within the gun's width.
			if (mouseClickPos.y <= transform.position.y - b_width / 2) {
				mouseDown = false;
				return;
			}
			
			if (mouseClickPos.y <= transform.position.y + b_width / 2) {
				if (mouseClickPos.x > transform.position.x + b_width / 2 || mouseClickPos.x < transform.position.x - b_width / 2) {
					mouseDown = false;
					return;
				}
			}
			
			// Negating the atan2 of the flipped vertical offset gives the usual screen angle: a
			// pointer straight above gives atan2(-d, 0) = -90, so 90; up and right at equal
			// offsets gives 45.
			angle = radToDeg(Mathf.Atan2(transform.position.y - mouseClickPos.y, mouseClickPos.x - transform.position.x)) * (-1);
			// AIM (пунктирная линия прицела).
			if (angle < minAngle) {
				// A pointer aiming at 10 degrees is treated as 25, so the line never goes flatter
				// than the limits.
				angle = minAngle;
			}
			if (angle > maxAngle) {
				angle = maxAngle;
			}
			// The line is traced on copies, so its bounces do not change the shot's launch angle
			// or position.
			float _x = x;
			float _y = y;
			// 100 steps of 0.05 cover at most 5 world units of path.
			float dotStep = 0.05f;
			int cnt = 0; // Кол-во точек после соприкосновения со стеной.
			bool touch = false; // Прицел коснулся стены.
			float _angle = angle;
			for (int i = 0; i < 100; i++) {
				if (touch) {
					cnt++;
					if (cnt >= 3) {
						// After a wall touch, two more dots are drawn, then the loop stops and the
						// last dot becomes the target point with no target object.
						lastAimPos = ((GameObject)aims[aims.Count - 1]).transform.position;
						lastAimTouch = null;
						break;
					}
				}
				
				_x = _x + dotStep * Mathf.Cos(degToRad(_angle));
				_y = _y + dotStep * Mathf.Sin(degToRad(_angle));
				
				// Прицел коснулся границы.
				if (_x - b_width/2 <= Ctrl.Inst.worldMinX) { // Левая граница.
					_angle = 180 - _angle;
					_x = Ctrl.Inst.worldMinX + b_width/2;
					if (prefType == 8) {
						// A prefType 8 line stops at the first wall, as its flight does not
						// bounce.
						break;
					}
					touch = true; // Если True, то дорисовываем только 2 точки.
				} else if (_x + b_width/2 >= Ctrl.Inst.worldMaxX) { // Правая граница.
					_angle = 180 - _angle;
					_x = Ctrl.Inst.worldMaxX - b_width/2;
					if (prefType == 8) {
						break;
					}
					touch = true;
				}
				
				Vector3 pos = new Vector3(_x, _y, transform.position.z);
				// A ray with a zero direction tests only whether pos lies inside a collider.
				RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero, 2);
				// Верхняя граница.
				if (hit.collider != null && hit.collider.GetComponent<BorderTop>() != null) {
					// The target point is the last drawn dot, one step short of the hit.
					lastAimPos = ((GameObject)aims[aims.Count - 1]).transform.position;
					lastAimTouch = hit.collider.gameObject;
					break;
				}
				
				// Скорее тысяча костылей для хексагонов, но как насчет честности отскока от стен...
				if (prefType != 8) {
					// These are pos itself rotated by -90 and +90 degrees about the world origin;
					// short rays of a sixth and a quarter width along them probe for bubbles
					// beside the dot.
					Vector2 leftRightBottom = new Vector2(pos.y, -pos.x);
					Vector2 leftRightTop = new Vector2(-pos.y, pos.x);
					hit = Physics2D.Raycast(pos, leftRightBottom, b_width / 6);
					// Пузырь.
					if (hit.collider != null && hit.collider.GetComponent<Bubble>() != null) {
						lastAimPos = ((GameObject)aims[aims.Count - 1]).transform.position;
						lastAimTouch = hit.collider.gameObject;
						break;
					}

					hit = Physics2D.Raycast(pos, leftRightTop, b_width / 4);
					// Пузырь.
					if (hit.collider != null && hit.collider.GetComponent<Bubble>() != null) {
						lastAimPos = ((GameObject)aims[aims.Count - 1]).transform.position;
						lastAimTouch = hit.collider.gameObject;
						break;
					}
				}
				
				// A dot is drawn only when nothing was hit, so the line ends just before its
				// target.
				aim = Instantiate(aimPref) as GameObject;
				aim.GetComponent<GunAim>().setColor(prefType);
				aim.transform.position = pos;
				aims.Add(aim);
			}
		}
	}
	
	/// <summary>
	/// Conversions between radians and degrees used by the aim and flight trigonometry.
	/// </summary>
	private float radToDeg(float angle) {
		return angle * (180.0f / Mathf.PI);
	}
	private float degToRad(float angle) {
		return angle * (Mathf.PI / 180.0f);
	}
	
	// NOTE взаимодействие границ пузырей и обжекта.
	private void OnTriggerEnter2D (Collider2D col) {
		// К пузырю приклеился новый.
		if (postAngleBubble && ballIsActive) {
			// Attachment on contact happens only after postAngleBubble and while still flying.
			findPosition(col);
		}
		
		// Начало очиски полсе взрыва.
		if (GetComponent<BubbleBomb>() != null && GetComponent<BubbleBomb>().prefType == 8) {
			if (col.GetComponent<Bubble>() != null) {
				Events e = new Events();
				e.type = 8;
				e.obj = col.gameObject;
				Ctrl.Inst.events.Add(e); // Требует уничтожения объекта. Пока что использую тут const 8.
			}
			// The side borders are recognised by object name, the top one by its component.
			if (col.GetComponent<BorderTop>() != null || col.name == "border_left" || col.name == "border_right") {
				superToDestr = true;
			}
			return;
		}
	}
	
	/// <summary>
	/// Picks a free slot next to the bubble or border that was hit, then turns this shot into a
	/// placed Bubble and notifies Ctrl.
	/// </summary>
	private void findPosition(Collider2D col) {
		// К пузырю.
		if (col.GetComponent<Bubble>() != null) {
			// Если центр выше или ниже объекта, В котороый был выстрелено.
			if (transform.position.y < col.transform.position.y) { // Снизу вверх.
				if (transform.position.x < col.transform.position.x) {
					// Проверка. Если слева, есть пузырь.
					tmpPos = new Vector2(col.transform.position.x - b_width/2, col.transform.position.y - b_width + Ctrl.Inst.nextLineOffsetY);
					if (tmpPos.x <= Ctrl.Inst.worldMinX) {
						tmpPos = new Vector2(col.transform.position.x + b_width/2, col.transform.position.y - b_width + Ctrl.Inst.nextLineOffsetY);
					}
					
					// Any collider there not named like this object marks the slot as taken, so
					// the bubble goes a full width to the side on the target's row.
					RaycastHit2D [] hits = Physics2D.RaycastAll(tmpPos, Vector2.zero, 2);
					if (hits.Length > 0) {
						for (int i = 0; i < hits.Length; i++) {
							if (hits[i].collider.name != gameObject.name) {
								tmpPos = new Vector2(col.transform.position.x - b_width, col.transform.position.y);
								break;
							}
						}
					}
				} else if (transform.position.x > col.transform.position.x) {
					// Mirror of the left case for a shot arriving from the right.
					tmpPos = new Vector2(col.transform.position.x + b_width/2, col.transform.position.y - b_width + Ctrl.Inst.nextLineOffsetY);
					if (tmpPos.x >= Ctrl.Inst.worldMaxX) {
						tmpPos = new Vector2(col.transform.position.x - b_width/2, col.transform.position.y - b_width + Ctrl.Inst.nextLineOffsetY);
					}
					RaycastHit2D [] hits = Physics2D.RaycastAll(tmpPos, Vector2.zero, 2);
					if (hits.Length > 0) {
						for (int i = 0; i < hits.Length; i++) {
							if (hits[i].collider.name != gameObject.name) {
								tmpPos = new Vector2(col.transform.position.x + b_width, col.transform.position.y);
								break;
							}
						}
					}
				}
			} else if (transform.position.y > col.transform.position.y) { // Сверху вниз.
				if (transform.position.x < col.transform.position.x) { // Слева.
					// When the shot's x equals the target's exactly, no branch sets tmpPos and it
					// keeps the value it last held.
					tmpPos = new Vector2(col.transform.position.x - b_width/2, col.transform.position.y + b_width - Ctrl.Inst.nextLineOffsetY);
				} else if (transform.position.x > col.transform.position.x) {
					tmpPos = new Vector2(col.transform.position.x + b_width/2, col.transform.position.y + b_width - Ctrl.Inst.nextLineOffsetY);
				}
			} else { // НЕ СВЕРХУ И НЕ СНИЗУ
				if (transform.position.x < col.transform.position.x) {
					tmpPos = new Vector2(col.transform.position.x - b_width, col.transform.position.y);
				} else if (transform.position.x > col.transform.position.x) {
					tmpPos = new Vector2(col.transform.position.x + b_width, col.transform.position.y);
				}
			}
			
			// Stops the rigidbody and disables this script, so Update no longer moves the placed
			// bubble.
			ballIsActive = false;
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
			GetComponent<Rigidbody2D>().angularVelocity = 0;
			transform.position = tmpPos;
			enabled = false; // Это уже совсем очевидно
			
			gameObject.AddComponent<Bubble>(); // Сделаем кусочек пули пузырем
			// The id is read before the Add below, so it equals this object's index in
			// Ctrl.Inst.sprites.
			int id = Ctrl.Inst.sprites.Count; // с идентификатором своей
			gameObject.GetComponent<Bubble>().id = id; // позиции в массиве
			gameObject.GetComponent<Bubble>().prefType = prefType;
			
			Events e = new Events();
			e.id = id;
			e.type = 0;
			e.obj = gameObject;
			name = "bubble_" + id;
			GetComponent<CircleCollider2D>().isTrigger = true;
			
			Ctrl.Inst.sprites.Add(gameObject);
			Ctrl.Inst.events.Add(e);
			// Tells the controller the gun needs a new shot.
			Ctrl.Inst.needRechargeGun = true;
		}
		
		// К верхней границе.
		if (col.GetComponent<BorderTop>() != null) {
			// A prefType 7 shot reaching the top posts a type 0 event without becoming a Bubble.
			if (prefType == 7) {
				Events rocket = new Events();
				rocket.type = 0;
				rocket.obj = gameObject;
				Ctrl.Inst.events.Add(rocket);
				Ctrl.Inst.needRechargeGun = true;
				return;
			}
			// Places the centre half a width below the border's lower edge.
			float y = col.transform.position.y - col.GetComponent<SpriteRenderer>().sprite.bounds.size.y / 2 - b_width / 2;
			Vector3 tmp = new Vector3(transform.position.x, y, transform.position.z);
			
			int posInLINE = 0; // От 1 до 9 ВКЛЮЧИТЕЛЬНО то есть 10 вариаций, а не 11. -1 на обнаружение касания с левым и правым торцом.
			if (col.GetComponent<BorderTop>().topLineOffset) {
				// Offset row: width 0.5, worldMinX -2.5 and x -1.3 give ceil(1.9) = 2 and x -1.5,
				// a multiple of the width from the left edge.
				posInLINE = Mathf.CeilToInt((transform.position.x - Ctrl.Inst.worldMinX - b_width/2) / b_width);
				tmp.x = Ctrl.Inst.worldMinX + b_width / 2 + b_width * posInLINE - b_width / 2;
			} else {
				// Normal row: the same x gives ceil(2.4) = 3 and x -1.25, half a width off that
				// grid.
				posInLINE = Mathf.CeilToInt((transform.position.x - Ctrl.Inst.worldMinX) / b_width);
				tmp.x = Ctrl.Inst.worldMinX + b_width * posInLINE - b_width / 2;
			}
			
			ballIsActive = false;
			
			GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
			GetComponent<Rigidbody2D>().angularVelocity = 0;
			transform.position = tmp;
			enabled = false; // Это уже совсем очевидно
			
			// Same conversion into a Bubble as the bubble-contact case.
			gameObject.AddComponent<Bubble>(); // Сделаем кусочек пули пузырем 
			int id = Ctrl.Inst.sprites.Count; // с идентификатором своей 
			gameObject.GetComponent<Bubble>().id = id; // позиции в массиве 
			gameObject.GetComponent<Bubble>().prefType = prefType;
			
			Events e = new Events();
			e.id = id;
			e.type = 0;
			e.obj = gameObject;
			name = "bubble_" + id;
			GetComponent<CircleCollider2D>().isTrigger = true;
			
			Ctrl.Inst.sprites.Add(gameObject);
			Ctrl.Inst.events.Add(e);
			Ctrl.Inst.needRechargeGun = true;
		}
	}
}
