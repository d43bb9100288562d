-- The critic's review: ProgressionAgentController calls calculateLine(score) once the critic has seen the painting
-- (context.score) and shows the returned text in the win panel.
function calculateLine(score)
    local s = context.score
    local lines
    if s.originality >= 0.5 then
        lines = { "大胆的新声音：我从未见过这样的作品。", "大胆而新颖。这座城市找到了它的画家。" }
    else
        lines = { "似曾相识，但是真诚的作品。大家显然很喜欢。", "太阳底下无新事，但观众很喜爱它。" }
    end
    return random.line(lines) .. " " .. string.rep("*", random.intrange(3, 6)) .. " (" .. s.name .. ")"
end
