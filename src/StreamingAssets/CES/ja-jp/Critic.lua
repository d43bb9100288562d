-- The critic's review: ProgressionAgentController calls calculateLine(score) once the critic has seen the painting
-- (context.score) and shows the returned text in the win panel.
function calculateLine(score)
    local s = context.score
    local lines
    if s.originality >= 0.5 then
        lines = { "大胆な新しい声だ。こんなものは見たことがない。", "大胆で独創的。この街はついに画家を見つけた。" }
    else
        lines = { "見慣れてはいるが、誠実な作品だ。街の人々に愛されている。", "目新しさはないが、観衆はこれを愛している。" }
    end
    return random.line(lines) .. " " .. string.rep("*", random.intrange(3, 6)) .. " (" .. s.name .. ")"
end
