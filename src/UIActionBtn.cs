using UnityEngine;



/// <summary>
/// NOTE:
///		Ensure that button(SELF) does have the "ignore rays" flag
///		check.
/// 最好不要让按钮 响应射线, 仅仅接受从UIMananger中管理
/// 的输入
/// </summary>
[AddComponentMenu("EZ GUI/Controls/Action Button")]
public class UIActionBtn : UIButton
{
	/// <summary>
	/// 描述按钮是否激活
	/// 
	/// 修改至父类    virtual
	/// </summary>
	/// <returns>
	/// The input.
	/// </returns>
	/// <param name='ptr'>
	/// Ptr.
	/// </param>
	public override void OnInput( ref POINTER_INFO ptr )
	{
		// Deleted controls ignore input entirely, base handling included.
		if ( deleted )
			return;
		if ( ! m_controlIsEnabled || IsHidden() )
		{
			/*  为了避免以下条件出现导致不到
			 * 预想的效果,使用以下代码使得
			 * 出现在设定区域外的点依然产生回调
			 * */
			base.OnInput( ref ptr );
			return;
		}

		/* 由于最开始选择是单一的点击 后来变为连续按下也要工作
		 * 
		 * 通知UIManager 属性交换*/
		if ( repeat )
		{
			// A repeating button keeps rays constantly active while held in ACTIVE state and turns
			// them off otherwise.
			UIManager.instance.RayActive = ( ( controlState == CONTROL_STATE.ACTIVE ) ?
			                    	UIManager.RAY_ACTIVE_STATE.Constant :
			                     	UIManager.RAY_ACTIVE_STATE.Inactive );
		}
		else
		{
			// A single-press button only asks for a momentary ray on the configured invoke event.
			if ( ptr.evt == whenToInvoke )
				UIManager.instance.RayActive = UIManager.RAY_ACTIVE_STATE.Momentary;
				// 如果原来的点击模式为DOWN, 如果是持续按下,考虑采用ON_AT1ST_FRAME
		}

		/* 父类已经有过设置,会覆盖掉父类的点击状态,导致以上代码
		 * 不能实现预想的状态,
		 * 故将此条语句放到以上代码块后执行衣蛾*/
		base.OnInput( ref ptr );
	}
	/// <summary>
	/// Create the specified name with pos.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	public static new UIActionBtn Create( string name, Vector3 pos )
	{
		// Builds a fresh GameObject at pos carrying this component; hides the base Create through
		// new.
		GameObject goNew = new GameObject( name );
		goNew.transform.position = pos;
		return (UIActionBtn)( goNew.AddComponent( typeof( UIActionBtn ) ) );
	}

	/// <summary>
	/// Create the specified name with pos and rotation.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='pos'>
	/// Position.
	/// </param>
	/// <param name='rotation'>
	/// Rotation.
	/// </param>
	public static new UIActionBtn Create( string name, Vector3 pos, Quaternion rotation )
	{
		GameObject goNew = new GameObject( name );
		goNew.transform.position = pos;
		goNew.transform.rotation = rotation;
		return (UIActionBtn)( goNew.AddComponent( typeof( UIActionBtn ) ) );
	}
}
