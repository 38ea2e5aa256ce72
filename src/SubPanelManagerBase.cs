/*
 * Extends UIPanelManager so that every panel change (forward, back, brought in or dismissed) is
 * reported to a GameUIManager set by init. Moving to a panel marks the main panel inactive.
 * Dismissing reports no sub panel and marks the main panel active again.
 */
using UnityEngine;
using System.Collections;

public class SubPanelManagerBase : UIPanelManager
{
    protected GameUIManager m_game_ui_manager = null;

    public void init(GameUIManager gui_mgr)
    {
        m_game_ui_manager = gui_mgr;
    }

    public void on_panel_dismiss()
    {
        // There is no null check on the manager here, so init must have run before any dismiss
        // callback reaches this.
        m_game_ui_manager.set_consider_main_panel_active(true);
    }

	public void on_panel_dismiss_with_ok()
    {
        on_panel_dismiss();
    }

	public void on_panel_dismiss_with_cancel()
    {
        on_panel_dismiss();
    }

    public IEnumerator wait_until_panel_is_dismissed()
    {
        // Yields once per frame until no panel is current, so a coroutine caller resumes only
        // after the dismiss.
        while (CurrentPanel)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public override bool MoveForward()
    {
        // The base move runs first, so curPanel already names the new panel when it is reported.
        bool success = base.MoveForward();

        if (m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(curPanel);
            m_game_ui_manager.set_consider_main_panel_active(false);
        }

        return success;
    }

    public override bool MoveBack()
    {
        bool success = base.MoveBack();

        if (m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(curPanel);
            m_game_ui_manager.set_consider_main_panel_active(false);
        }

        return success;
    }

    public override void BringIn(UIPanelBase panel, UIPanelManager.MENU_DIRECTION dir)
    {
        base.BringIn(panel, dir);

        if (m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(panel);
            m_game_ui_manager.set_consider_main_panel_active(false);
        }
    }

    public override void Dismiss(UIPanelManager.MENU_DIRECTION dir)
    {
        base.Dismiss(dir);

        if (m_game_ui_manager)
        {
            m_game_ui_manager.switched_to_sub_panel(null);
            on_panel_dismiss();
        }
    }
}
